using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.IO;


using _UnityEngine = UnityEngine;



using game;

namespace game
{
    public class CommonIncludes : _UnityEngine.MonoBehaviour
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


        public static _UnityEngine.Vector3 NanVector3 = new _UnityEngine.Vector3(float.NaN, float.NaN, float.NaN);

        private static float sqrt2 = _UnityEngine.Mathf.Sqrt(2f);
        
        public static _UnityEngine.GameObject getChildGameObject(_UnityEngine.GameObject fromGameObject, string withName)
        {
            string[] names = withName.Split('/');
            _UnityEngine.GameObject ret = fromGameObject;
            for (int i = 0; i < names.Length; ++i)
            {
                _UnityEngine.Transform[] all_transforms = ret.transform.GetComponentsInChildren<_UnityEngine.Transform>(true);
                foreach (_UnityEngine.Transform t in all_transforms)
                {
                    if (t.gameObject.name == names[i])
                        ret = t.gameObject;
                }
            }
            if (ret.name == names[names.Length-1])
                return ret;
            return null;
        }

        public static void setAllChildVisible(_UnityEngine.GameObject _obj, bool b)
        {
            if (_obj.GetComponent<_UnityEngine.Renderer>())
                _obj.GetComponent<_UnityEngine.Renderer>().enabled = b;
            _UnityEngine.Component[] renders = _obj.GetComponentsInChildren(typeof(_UnityEngine.Renderer));
            foreach (_UnityEngine.Component c in renders)
            {
                _UnityEngine.Renderer _r = (_UnityEngine.Renderer)c;
                _r.enabled = b;
            }
        }

        public static _UnityEngine.Color ConvertColor(float r, float g, float b, float a)
        {
            return new _UnityEngine.Color(r / 255.0f, g / 255.0f, b / 255.0f, a / 255.0f);
        }

        public static _UnityEngine.Quaternion DirectionByVector2(_UnityEngine.Vector2 vector)
        {
            _UnityEngine.Vector3 dir = new _UnityEngine.Vector3(vector.x, 0, vector.y * sqrt2);

            return _UnityEngine.Quaternion.FromToRotation(_UnityEngine.Vector2.left, dir);
        }

        public static float AngleBetweenVector2(_UnityEngine.Vector2 vec1, _UnityEngine.Vector2 vec2)
        {
            _UnityEngine.Vector2 dir = vec2 - vec1;
            float sign = (vec2.y < vec1.y) ? -1f : 1.0f;
            return _UnityEngine.Vector2.Angle(_UnityEngine.Vector2.right, dir) * sign;
        }

        public static _UnityEngine.Sprite LoadNewSprite(string FilePath, float PixelsPerUnit = 100.0f, bool isMinimazed = false)
        {

            _UnityEngine.Sprite NewSprite = new _UnityEngine.Sprite();

            if (!System.IO.File.Exists(FilePath))
                return null;
            
            var FileData = System.IO.File.ReadAllBytes(FilePath);
            _UnityEngine.Texture2D Tex2D = new _UnityEngine.Texture2D(4,4, _UnityEngine.TextureFormat.DXT1, isMinimazed);

            if (!Tex2D.LoadImage(FileData))           //..Load the imagedata into the texture (size is set automatically)
                return null;
            if (Tex2D)
                return _UnityEngine.Sprite.Create(Tex2D, new _UnityEngine.Rect(0, 0, Tex2D.width, Tex2D.height), new _UnityEngine.Vector2(0, 0), PixelsPerUnit);

            return null;                               //..Return null if load failed
        }

        private _UnityEngine.Texture2D LoadTexture(string FilePath)
        {

            // Load a PNG or JPG file from disk to a Texture2D
            // Returns null if load fails
            if (System.IO.File.Exists(FilePath))
            {
                var FileData = System.IO.File.ReadAllBytes(FilePath);
                var Tex2D = new _UnityEngine.Texture2D(2, 2);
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
            for (float t = 0; t < 1f; t += _UnityEngine.Time.deltaTime / forTime)
            {
                func(_UnityEngine.Mathf.Lerp(startValue, endValue, t));

                yield return null;
            }
            func(endValue);
        }

        public static IEnumerator universalLerp(object startValue, object endValue, float forTime, changeObjParametr func)
        {
            for (float t = 0; t < 1f; t += _UnityEngine.Time.deltaTime / forTime)
            {
                if (startValue is float || startValue is int)
                    func(_UnityEngine.Mathf.Lerp(Convert.ToSingle(startValue), Convert.ToSingle(endValue), t));
                else  if (startValue is _UnityEngine.Vector3)
                    func(_UnityEngine.Vector3.Lerp((_UnityEngine.Vector3)startValue, (_UnityEngine.Vector3)endValue, t));
                yield return null;
            }

        }

        public static IEnumerator universalPingPongLerp(float startValue, float endValue, float forTime, bool single_time, changeParametr func)
        {
            while (true)
            {
                for (float t = 0; t < 1f; t += _UnityEngine.Time.deltaTime / forTime)
                {
                    func(_UnityEngine.Mathf.Lerp(startValue,endValue, t));
                    yield return null;
                }

                for (float t = 0; t < 1f; t += _UnityEngine.Time.deltaTime / forTime)
                {
                    func(_UnityEngine.Mathf.Lerp(endValue, startValue, t));
                    yield return null;
                }
                func(startValue);

                if (single_time)
                    break;
            }
        }

        public static IEnumerator doAfterSeconds(float waitSecond, procedure proc)
        {
            if (waitSecond >= 1.7014117e+38f)
                yield break;

            if (waitSecond == 0f)
                yield return new _UnityEngine.WaitForEndOfFrame();
            else
                yield return new _UnityEngine.WaitForSeconds(waitSecond);

            proc();
        }

        public static IEnumerator whenDo(bool_procedure when_proc, procedure do_proc, float wait_pause = 0f )
        {
            while (true)
            {
                if( when_proc() )
                {
                    do_proc();
                    yield break;
                }else if (wait_pause == 0f)
                    yield return new _UnityEngine.WaitForEndOfFrame();
                else
                    yield return new _UnityEngine.WaitForSeconds(wait_pause);

            }
        }

        public static void printList(IEnumerable list, string prefix_string="", bool show_index=false )
        {
            string str = prefix_string;
            int n = 0;
            foreach (var value in list )
            {
                str += ( show_index ? "[" + n.ToString() + "]: " : string.Empty) + value.ToString() + "; ";
                ++n;
            }

            _UnityEngine.Debug.Log(str);
        }
    }
}
