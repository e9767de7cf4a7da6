/*
 * Keeps a static registry linking sprites to click delegates, with at most one entry per sprite.
 * InventoryObject.show reads it to make a shown item clickable.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    /// <summary>
    /// Here we can link sprite with a click delegate as you need
    /// </summary>
    public class InventoryEvents : MonoBehaviour
    {
        private class SpriteDelegate
        {
            public Sprite sprite;
            public SimpleDelegate del;
        }

        static List<SpriteDelegate> delegates = new List<SpriteDelegate>();

        /// <summary>
        /// A second registration for the same sprite replaces the delegate instead of adding an
        /// entry.
        /// </summary>
        public static void addDelegate(Sprite _sprite, SimpleDelegate _del)
        {
            SpriteDelegate del = delegates.Find((d) => d.sprite == _sprite);
            if (del == null)
                delegates.Add( new SpriteDelegate() { sprite = _sprite, del = _del } );
            else
                del.del = _del;
        }

        public static SimpleDelegate getDelegate(Sprite _sprite)
        {
            SpriteDelegate del = delegates.Find((d) => d.sprite == _sprite);
            // An unregistered sprite gives null.
            return del != null? del.del : null;
        }
    }

}
