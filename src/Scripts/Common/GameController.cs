/*
 * Persistent singleton holding inspector settings: build flags, language and cursor textures,
 * exposed through static properties that fall back to false or "en" when no instance exists.
 * Instance is set in OnAfterDeserialize as well as in Awake, so the properties can answer once the
 * object's data has loaded. Each enable switches to the system cursor; setCursor does nothing
 * until setSystemCursor(false) is called.
 */
using UnityEngine;

namespace game
{
    public class GameController : MonoBehaviour, ISerializationCallbackReceiver
    {
        [EnumFlags]
        [SerializeField] private BUILDS_TYPE build_type;

        /// <summary>
        /// When true, both cheat properties report true whatever the build flags say.
        /// </summary>
        private static bool SUPER_CHEATS = false;

        private static GameController Instance = null;
        private bool is_system_cursor = false;

        [SerializeField] string LANGUAGE = "en";

        [SerializeField] private Texture2D game_cursor;

        [SerializeField] private Texture2D hit_cursor;

        [SerializeField] private Texture2D finger_cursor;

        [SerializeField] private Texture2D build_cursor;

        [SerializeField] private Texture2D attack_cursor;

        [SerializeField] private Texture2D heal_cursor;

        public static int Current_level_number { get; set; }


        private static bool isTypeActiv(BUILDS_TYPE b)
        {
            // True only if every bit of b is set; e.g. with CHEATS|APPSTORE selected, CHEATS gives
            // true.
            return !!Instance ? ((Instance.build_type & b) == b) : false;
        }

        public static bool isGamePlayCheats
        {
            get { return isTypeActiv(BUILDS_TYPE.CHEATS) || SUPER_CHEATS; }
        }

        public static bool isAppStoreMode
        {
            get { return isTypeActiv(BUILDS_TYPE.APPSTORE); }
        }

        public static bool isCollectorMode
        {
            get { return isTypeActiv(BUILDS_TYPE.COLLECTION); }
        }

        public static bool isMapCheats
        {
            get { return isTypeActiv(BUILDS_TYPE.MAP_CHEATS) || SUPER_CHEATS; }
        }

        public static string language
        {
            get { return !!Instance ? Instance.LANGUAGE : "en"; }
        }
        
        public void OnBeforeSerialize()
        {
        }

        public void OnAfterDeserialize()
        {
            // Only the first deserialized object becomes Instance.
            if (Instance == null)
                Instance = this;
        }
            
        private void Awake()
        {
            if (Instance == null)
                Instance = this;
            else if (Instance != this)
            {
                // Returning skips DontDestroyOnLoad, so only the first instance persists.
                Destroy(gameObject);
                return;
            }
            DontDestroyOnLoad(gameObject);
        }

        private void Start()
        {
            // The surviving instance resets the level number to 1 when it starts.
            Current_level_number = 1;
        }

        void OnEnable()
        {
            Application.runInBackground = false;
            // Each enable returns to the system cursor and overrides any game cursor.
            is_system_cursor = true;
            setSystemCursor(is_system_cursor);
        }

        public static void setSystemCursor(bool b)
        {
            if (!Instance)
                return;
            Instance.is_system_cursor = b;
            if (b)
            {
                Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
            }
            else
            {
                setCursor(CURSOR_TYPE.GAME_CURSOR);
            }
        }

        public static void setCursor(CURSOR_TYPE _type)
        {
            if (!Instance)
                return;
            // Requests are ignored while the system cursor flag is set.
            if (Instance.is_system_cursor)
                return;

            switch (_type)
            {
                case CURSOR_TYPE.GAME_CURSOR:
                    Cursor.SetCursor(Instance.game_cursor, Vector2.zero, CursorMode.Auto);
                    break;
                case CURSOR_TYPE.ATTACK_CURSOR:
                    // The attack cursor's hotspot is its centre, e.g. (16, 16) for 32×32; every
                    // other cursor uses its top-left corner.
                    Cursor.SetCursor(Instance.attack_cursor, new Vector2(Instance.attack_cursor.width / 2, Instance.attack_cursor.height / 2), CursorMode.Auto);
                    break;
                case CURSOR_TYPE.BUILD_CURSOR:
                    Cursor.SetCursor(Instance.build_cursor, Vector2.zero, CursorMode.Auto);
                    break;
                case CURSOR_TYPE.FINGER_CURSOR:
                    Cursor.SetCursor(Instance.finger_cursor, Vector2.zero, CursorMode.Auto);
                    break;
                case CURSOR_TYPE.HEAL_CURSOR:
                    Cursor.SetCursor(Instance.heal_cursor, Vector2.zero, CursorMode.Auto);
                    break;
                case CURSOR_TYPE.HIT_CURSOR:
                    Cursor.SetCursor(Instance.hit_cursor, Vector2.zero, CursorMode.Auto);
                    break;
            }
        }
    }
}
