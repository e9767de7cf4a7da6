/*
 * Static helpers shared across the game: build constants and counts, finding a GameObject by
 * slash-separated path, hiding renderers, color and direction math, loading image files into
 * sprites, and coroutines that interpolate a value over time, wait, or poll a condition before
 * calling a delegate. The coroutines do nothing by themselves: a caller must pass them to
 * StartCoroutine on a MonoBehaviour, and they stop with that object. Interpolation uses
 * Time.deltaTime, so its duration is in seconds, not frames.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.IO;


using UnityEngine;



using game;

namespace game
{
    public class CommonIncludes : MonoBehaviour
    {
        public const bool COLLECTION_MODE = true;
        public const bool DEMO_MODE = false;
        //define CONST LEVEL COUNT
        public static int FULL_VERSION_LEVEL_COUNT = 30;
        public static int DEMO_VERSION_LEVEL_COUNT = 14;

        public static int LEVEL_COUNT = 30;

        public static int COLLECTION_LEVEL_COUNT = 31;

        public static int ARTEF_COUNT = 18;

        public const bool SURVEY_EXIT_MESSAGE = false;

        public const bool GAMEPLAY_CHEATS_ON = true;

        public const bool MAP_CHEATS_ON = true;


        /// <summary>
        /// All three components are NaN; float.IsNaN on any one of them identifies it.
        /// </summary>
        public static Vector3 NanVector3 = new Vector3(float.NaN, float.NaN, float.NaN);

        /// <summary>
        /// Cached for DirectionByVector2.
        /// </summary>
        private static float sqrt2 = Mathf.Sqrt(2f);
        
        /// <summary>
        /// Each segment is searched among all descendants, inactive ones included, starting from
        /// the previous match; if names repeat, the last match in traversal order wins. E.g.
        /// "Panel/Button" finds Panel anywhere under the root, then Button under Panel.
        /// </summary>
        public static GameObject getChildGameObject(GameObject fromGameObject, string withName)
        {
            string[] names = withName.Split('/');
            GameObject ret = fromGameObject;
            for (int i = 0; i < names.Length; ++i)
            {
                Transform[] all_transforms = ret.transform.GetComponentsInChildren<Transform>(true);
                foreach (Transform t in all_transforms)
                {
                    if (t.gameObject.name == names[i])
                        ret = t.gameObject;
                }
            }
            // An unfound segment leaves ret on the previous object, whose name fails this check,
            // so null is returned.
            if (ret.name == names[names.Length-1])
                return ret;
            return null;
        }

        public static void setAllChildVisible(GameObject _obj, bool b)
        {
            // The loop below also covers the root's own renderer.
            if (_obj.GetComponent<Renderer>())
                _obj.GetComponent<Renderer>().enabled = b;
            Component[] renders = _obj.GetComponentsInChildren(typeof(Renderer));
            foreach (Component c in renders)
            {
                Renderer _r = (Renderer)c;
                _r.enabled = b;
            }
        }

        public static Color ConvertColor(float r, float g, float b, float a)
        {
            // Maps 0..255 to 0..1, e.g. (255, 128, 0, 255) gives (1, about 0.502, 0, 1).
            return new Color(r / 255.0f, g / 255.0f, b / 255.0f, a / 255.0f);
        }

        public static Quaternion DirectionByVector2(Vector2 vector)
        {
            // Puts the 2D vector on the XZ plane and stretches y by √2, e.g. (0, 1) becomes (0, 0,
            // 1.414).
            Vector3 dir = new Vector3(vector.x, 0, vector.y * sqrt2);

            // The rotation that turns the negative x axis onto dir.
            return Quaternion.FromToRotation(Vector2.left, dir);
        }

        public static float AngleBetweenVector2(Vector2 vec1, Vector2 vec2)
        {
            Vector2 dir = vec2 - vec1;
            // Signed angle in degrees from the positive x axis to the direction from vec1 to vec2;
            // e.g. from (0,0) to (0,-1) gives -90.
            float sign = (vec2.y < vec1.y) ? -1f : 1.0f;
            return Vector2.Angle(Vector2.right, dir) * sign;
        }

        public static Sprite LoadNewSprite(string FilePath, float PixelsPerUnit = 100.0f, bool isMinimazed = false)
        {

            Sprite NewSprite = new Sprite();

            if (!System.IO.File.Exists(FilePath))
                return null;
            
            var FileData = System.IO.File.ReadAllBytes(FilePath);
            // LoadImage resets size and format from the file, so 4×4 DXT1 is only the starting
            // state; isMinimazed is the mipmap flag.
            Texture2D Tex2D = new Texture2D(4,4, TextureFormat.DXT1, isMinimazed);

            // Returns null when the file is missing or cannot be decoded; the sprite pivot is
            // bottom-left.
            if (!Tex2D.LoadImage(FileData))           //..Load the imagedata into the texture (size is set automatically)
                return null;
            if (Tex2D)
                return Sprite.Create(Tex2D, new Rect(0, 0, Tex2D.width, Tex2D.height), new Vector2(0, 0), PixelsPerUnit);

            return null;                               //..Return null if load failed
        }

        private Texture2D LoadTexture(string FilePath)
        {

            // Load a PNG or JPG file from disk to a Texture2D
            // Returns null if load fails
            if (System.IO.File.Exists(FilePath))
            {
                var FileData = System.IO.File.ReadAllBytes(FilePath);
                var Tex2D = new Texture2D(2, 2);
                if (Tex2D.LoadImage(FileData))           //..Load the imagedata into the texture (size is set automatically)
                    return Tex2D;                 //..If data = readable -> return texture
            }
            return null;                     //..Return null if load failed
        }

        public delegate void changeParametr(float value);
        public delegate void changeObjParametr(object value);
        public delegate bool bool_procedure();
        public delegate void procedure();

        public static IEnumerator universalTimeLerp(float startValue, float endValue, float forTime, changeParametr func)
        {
            // t grows by deltaTime/forTime each frame, so it reaches 1 after about forTime
            // seconds; the final call then passes exactly endValue.
            for (float t = 0; t < 1f; t += Time.deltaTime / forTime)
            {
                func(Mathf.Lerp(startValue, endValue, t));

                yield return null;
            }
            func(endValue);
        }

        /// <summary>
        /// Handles only float, int and Vector3; other types tick without calls, and no final call
        /// at t = 1 follows, so the last value may fall short of endValue.
        /// </summary>
        public static IEnumerator universalLerp(object startValue, object endValue, float forTime, changeObjParametr func)
        {
            for (float t = 0; t < 1f; t += Time.deltaTime / forTime)
            {
                if (startValue is float || startValue is int)
                    func(Mathf.Lerp(Convert.ToSingle(startValue), Convert.ToSingle(endValue), t));
                else  if (startValue is Vector3)
                    func(Vector3.Lerp((Vector3)startValue, (Vector3)endValue, t));
                yield return null;
            }

        }

        public static IEnumerator universalPingPongLerp(float startValue, float endValue, float forTime, bool single_time, changeParametr func)
        {
            // Runs start to end to start and snaps to startValue; it repeats until stopped unless
            // single_time is set.
            while (true)
            {
                for (float t = 0; t < 1f; t += Time.deltaTime / forTime)
                {
                    func(Mathf.Lerp(startValue,endValue, t));
                    yield return null;
                }

                for (float t = 0; t < 1f; t += Time.deltaTime / forTime)
                {
                    func(Mathf.Lerp(endValue, startValue, t));
                    yield return null;
                }
                func(startValue);

                if (single_time)
                    break;
            }
        }

        public static IEnumerator doAfterSeconds(float waitSecond, procedure proc)
        {
            // Waits at or above this size end at once without calling proc.
            if (waitSecond >= 1.7014117e+38f)
                yield break;

            // A zero wait defers proc to the end of the current frame.
            if (waitSecond == 0f)
                yield return new WaitForEndOfFrame();
            else
                yield return new WaitForSeconds(waitSecond);

            proc();
        }

        public static IEnumerator whenDo(bool_procedure when_proc, procedure do_proc, float wait_pause = 0f )
        {
            while (true)
            {
                // The condition is checked before any wait, so a condition already true runs
                // do_proc in the same frame; otherwise it is polled at each frame end or every
                // wait_pause seconds.
                if( when_proc() )
                {
                    do_proc();
                    yield break;
                }else if (wait_pause == 0f)
                    yield return new WaitForEndOfFrame();
                else
                    yield return new WaitForSeconds(wait_pause);

            }
        }

        public static void printList(IEnumerable list, string prefix_string="", bool show_index=false )
        {
            string str = prefix_string;
            int n = 0;
            foreach (var value in list )
            {
                // With show_index each item reads "[n]: value; ", and the whole list goes out as
                // one log line.
                str += ( show_index ? "[" + n.ToString() + "]: " : string.Empty) + value.ToString() + "; ";
                ++n;
            }

            Debug.Log(str);
        }
    }
}
