/*
 * Counts per resource sprite, stored in a dictionary Unity can save, with operators to add,
 * subtract and multiply lists and to check whether one list covers another. A static array of four
 * base sprites gives an index form, so integer arrays map position by position onto those sprites.
 * The indexer reads null or missing keys as 0, and the binary operators work on a Copy, leaving
 * both operands unchanged. Counts may go negative after subtraction, and the helpers split a list
 * into gains and losses.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using System.Text;

namespace game
{

    [System.Serializable]
    public class ResourceList : SerializableDictionary<Sprite, int>
    {
        /// <summary>
        /// Shared by all lists and filled elsewhere; index i of an array passed to AddBaseResource
        /// refers to BaseResources[i].
        /// </summary>
        public static Sprite[] BaseResources = new Sprite[4];

        /// <summary>
        /// The base resource count is only a capacity hint.
        /// </summary>
        public ResourceList() : base(BaseResources.Length)
        {

        }

        /// <summary>
        /// Seeds every base sprite with 0 first, so all four keys exist even when res holds zeros.
        /// </summary>
        public ResourceList(int[] res) : this()
        {
            for (int i = 0; i < BaseResources.Length; ++i)
            {
                this[BaseResources[i]] = 0;
            }
            AddBaseResource(res);
        }

        public ResourceList(Sprite sprite, int count) : this()
        {
            this.AddResource(sprite, count);
        }

        /// <summary>
        /// Hides the base indexer: null or destroyed sprites and absent keys read as 0 instead of
        /// throwing, so += works on new keys.
        /// </summary>
        public int this[Sprite key]
        {
            get
            {
                if (!key)
                    return 0;

                if (!ContainsKey(key))
                    return 0;

                return base[key];
            }
            set
            {
                base[key] = value;
            }
        }

        /// <summary>
        /// Adds each count from the other list, creating keys missing here; a null list is ignored.
        /// </summary>
        public void AddResourceList(ResourceList resourceList)
        {
            if (resourceList == null)
                return;
            foreach (var res in resourceList.Keys)
            {
                if (ContainsKey(res))
                    this[res] += resourceList[res];
                else
                    this[res] = resourceList[res];
            }
        }

        public void AddBaseResource(int[] res)
        {
            // Uses the shorter length, so a six-value array only fills the four base slots.
            var n = res.Length <= BaseResources.Length ? res.Length : BaseResources.Length;
            for (int i = 0; i < n; i++)
            {
                var r = BaseResources[i];
                // Zero entries are skipped and create no key.
                if (res[i] == 0)
                    continue;

                if (ContainsKey(r))
                    this[r] += res[i];
                else
                    this[r] = res[i];

                // Base counts are clamped at 0 here, e.g. 3 plus -5 gives 0; the other add methods
                // do not clamp.
                if (this[r] < 0)
                    this[r] = 0;
            }
        }

        /// <summary>
        /// Keys missing here get negative counts, e.g. removing 2 from an empty list gives -2.
        /// </summary>
        public void RemResourceList(ResourceList resourceList)
        {
            foreach (var res in resourceList.Keys)
            {
                if (ContainsKey(res))
                    this[res] -= resourceList[res];
                else
                    this[res] = -resourceList[res];
            }
        }

        public void AddResource(Sprite sprite, int count)
        {
            if (ContainsKey(sprite))
                this[sprite] += count;
            else
                this[sprite] = count;
        }

        /// <summary>
        /// Builds a new list holding every entry of this one, zeros included.
        /// </summary>
        public ResourceList Copy()
        {
            ResourceList res = new ResourceList();
            res.AddResourceList(this);
            return res;
        }

        public void RemoveNegativeValues()
        {
            // Keys are copied first because assigning while enumerating a dictionary throws.
            var list = new List<Sprite>(Keys);
            foreach (var item in list)
            {
                if (this[item] < 0)
                    this[item] = 0;
            }
        }

        /// <summary>
        /// Zeroes gains but keeps their keys, so only losses stay nonzero.
        /// </summary>
        public void RemovePositiveValues()
        {
            var list = new List<Sprite>(Keys);
            foreach (var item in list)
            {
                if (this[item] > 0)
                    this[item] = 0;
            }
        }

        public ResourceList getPositiveValues()
        {
            ResourceList myCopy = Copy();
            myCopy.RemoveNegativeValues();
            return myCopy;
        }

        public ResourceList getNegativeValues()
        {
            ResourceList myCopy = Copy();
            myCopy.RemovePositiveValues();
            return myCopy;
        }

        /// <summary>
        /// Substring match on sprite names; the first match in enumeration order wins, and no match
        /// gives 0.
        /// </summary>
        public int getValue(string _name)
        {
            foreach (var _item in Keys)
                if (_item.name.Contains(_name))
                    return this[_item];
            return 0;
        }

        /// <summary>
        /// Only sprites passing isNeedShow count, so 1-pixel placeholder entries never make a list
        /// non-empty.
        /// </summary>
        public bool isEmpy()
        {
            foreach (var item in Keys)
            {
                if (!isNeedShow(item))
                    continue;

                if (this[item] != 0)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Sums every value, negatives included; e.g. 5 and -2 give 3.
        /// </summary>
        public int summaryValues()
        {
            int count = 0;
            foreach (var item in Values)
                count += item;
            return count;
        }

        public override string ToString()
        {
            var builder = new StringBuilder();
            // One line per entry: sprite name, a space, its count.
            foreach (var item in this)
            {
                builder.Append(item.Key.name);
                builder.Append(' ');
                builder.Append(item.Value);
                builder.Append('\n');
            }
            return builder.ToString();
        }

        public static bool isNeedShow(Sprite _sprite)
        {
            // The texture must be wider and taller than 1 pixel.
            return _sprite.texture.height > 1 && _sprite.texture.width > 1;
        }

        public static ResourceList operator +(ResourceList r1, ResourceList r2)
        {
            var result = r1.Copy();
            result.AddResourceList(r2);
            return result;
        }

        public static ResourceList operator -(ResourceList r1, ResourceList r2)
        {
            var result = r1.Copy();
            result.RemResourceList(r2);
            return result;
        }

        /// <summary>
        /// Multiplies per key of r1; keys missing in r2 become 0, and keys only in r2 are dropped;
        /// e.g. {a:3, b:2} times {a:4} gives {a:12, b:0}.
        /// </summary>
        public static ResourceList operator *(ResourceList r1, ResourceList r2)
        {
            var result = r1.Copy();
            foreach (var key in r1.Keys)
            {
                if (r2.ContainsKey(key))
                    result[key] *= r2[key];
                else
                    result[key] = 0;
            }
            return result;
        }

        public static bool isBase(Sprite key)
        {
            foreach (var item in BaseResources)
                if (key == item)
                    return true;
            return false;
        }

        /// <summary>
        /// -1 when the sprite is not a base resource.
        /// </summary>
        public static int getBaseIndex(Sprite key)
        {
            for (int i = 0; i < BaseResources.Length; i++)
            {
                if (BaseResources[i] == key)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// True when r1 holds at least each count in r2; keys only in r1 are ignored, so an empty
        /// r2 always passes, and both &gt;= and &lt;= can be false.
        /// </summary>
        public static bool operator >=(ResourceList r1, ResourceList r2)
        {
            foreach (var key in r2.Keys)
            {
                int count = r1.ContainsKey(key) ? r1[key] : 0;
                if (count < r2[key])
                    return false;
            }
            return true;
        }

        public static bool operator <=(ResourceList r1, ResourceList r2)
        {
            // Reverses >=, so r1 <= r2 means r2 covers r1.
            return r2 >= r1;
        }
    }
}
