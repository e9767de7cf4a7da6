// A stand-in for the Unity engine (not Unity itself): time, input, the log, the application and the screen,
// and Host, the one entry of this stand-in that is not Unity's: with it the host advances frames and feeds input.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    /// <summary>Not Unity: the host's entry. It advances frames, feeds input and reads the log.</summary>
    public static class Host
    {
        public struct Entry
        {
            public LogType type;
            public string message;
            public Exception exception;
            public override string ToString()
            {
                int end = message.IndexOf('\n');
                return type + ": " + (end < 0 ? message : message.Substring(0, end));
            }
        }

        public static readonly List<Entry> Log = new List<Entry>();

        /// <summary>Runs one frame of dt seconds (before Time.timeScale).</summary>
        public static void Frame(float dt = 1f / 60f) { Engine.Frame(dt); }

        /// <summary>Destroys every object, clears time, input, the log and the scene, keeps PlayerPrefs in dataPath, and
        /// seeds Random, so that a run is the same each time.</summary>
        public static void Reset(string dataPath)
        {
            Engine.Clear();
            Time.Reset();
            Random.Reset(0);
            Input.Reset();
            Log.Clear();
            Application.persistentDataPath = dataPath;
            Application.quitRequested = false;
            PlayerPrefs.Load();
            SceneManagement.SceneManager.Reset();
        }

        /// <summary>Makes a built object a prefab asset: outside every scene, inactive in the hierarchy, kept across
        /// loads; Instantiate makes live copies of it.</summary>
        public static T Prefab<T>(T prefab) where T : Object
        {
            GameObject go = prefab as GameObject ?? (prefab as Component).gameObject;
            Engine.MakeAsset(go);
            return prefab;
        }

        public static void KeyDown(KeyCode key) { Input.Press(key, true); }
        public static void KeyUp(KeyCode key) { Input.Press(key, false); }
        public static void MouseButton(int button, bool down) { Input.Press(KeyCode.Mouse0 + button, down); }
        public static void MousePosition(Vector3 position) { Input.mousePos = position; }
        public static bool QuitRequested { get { return Application.quitRequested; } }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        /// <summary>
        /// Messages only go into Host.Log here, while Unity also writes them to its console and log
        /// file.
        /// </summary>
        static void Add(LogType type, object message, Exception e = null)
        {
            Host.Log.Add(new Host.Entry { type = type, message = message == null ? "Null" : message.ToString(), exception = e });
        }

        public static void Log(object message) { Add(LogType.Log, message); }
        public static void LogWarning(object message) { Add(LogType.Warning, message); }
        public static void LogError(object message) { Add(LogType.Error, message); }
        public static void LogException(Exception exception) { Add(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception); }
    }

    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float timeScale = 1f;
        internal static float fixedTime;
        /// <summary>
        /// This is a constant here, while Unity lets scripts set Time.fixedDeltaTime.
        /// </summary>
        internal const float fixedDeltaTime = 0.02f;

        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            // The step is not capped here, while Unity limits deltaTime to Time.maximumDeltaTime.
            deltaTime = dt * timeScale;
            time += deltaTime;
        }

        internal static void Reset()
        {
            deltaTime = unscaledDeltaTime = time = fixedTime = 0f;
            timeScale = 1f;
        }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        internal static Vector3 mousePos;

        internal static void Press(KeyCode key, bool isDown)
        {
            if (isDown && held.Add(key))
                down.Add(key);
            else if (!isDown && held.Remove(key))
                up.Add(key);
        }

        internal static void EndFrame()
        {
            down.Clear();
            up.Clear();
        }

        internal static void Reset()
        {
            held.Clear();
            EndFrame();
            mousePos = Vector3.zero;
        }

        public static Vector3 mousePosition { get { return mousePos; } }
        public static bool anyKeyDown { get { return down.Count > 0; } }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
        public static bool GetMouseButton(int button) { return held.Contains(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return down.Contains(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return up.Contains(KeyCode.Mouse0 + button); }
    }

    public enum KeyCode
    {
        None = 0, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        KeypadMinus = 269, KeypadPlus = 270, KeypadEnter = 271,
        Mouse0 = 323, Mouse1, Mouse2
    }

    public static class Application
    {
        internal static bool quitRequested;
        /// <summary>
        /// This is a fixed folder that Host.Reset replaces, while Unity derives the path from the
        /// company and product names.
        /// </summary>
        public static string persistentDataPath { get; internal set; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Program");
        public static string productName = "Program";
        public static bool runInBackground;
        /// <summary>
        /// This only sets the flag read by Host.QuitRequested, while Unity's Quit ends a built
        /// player.
        /// </summary>
        public static void Quit() { quitRequested = true; }
    }

    public struct Resolution
    {
        public int width, height;
    }

    public static class Screen
    {
        /// <summary>
        /// These are fixed, assignable sizes, while Unity's are read-only and follow the real
        /// window.
        /// </summary>
        public static int width = 1920;
        public static int height = 1080;
        public static Resolution currentResolution = new Resolution { width = 1920, height = 1080 };

        // Like Unity, the player remembers the mode in its PlayerPrefs.
        public static bool fullScreen
        {
            get { return PlayerPrefs.GetInt("Screenmanager Is Fullscreen mode", 1) == 1; }
            // This only stores the pref, while Unity also switches the window mode.
            set { PlayerPrefs.SetInt("Screenmanager Is Fullscreen mode", value ? 1 : 0); }
        }
    }

    public enum CursorMode { Auto, ForceSoftware }

    public static class Cursor
    {
        public static Texture2D current { get; private set; }

        /// <summary>
        /// The hotspot and cursorMode are ignored and only the texture is recorded, while Unity
        /// changes the cursor shown on screen.
        /// </summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { current = texture; }
    }
}
