/*
 * Declares the shared enums, serializable structs and delegate used by the game and tournament
 * namespaces, with no behaviour of their own. Enums that list no explicit values number their
 * members from zero in declaration order, so each one's default value is its first member. The
 * structs are marked Serializable, which lets Unity store their fields in serialized data such as
 * inspector settings.
 */
using UnityEngine;
using System;
using Object = UnityEngine.Object;

namespace game
{
    /// <summary>
    /// Members after SYSTEM_CURSOR count up from 0, so NONE is 8; inserting a member earlier shifts
    /// every later value.
    /// </summary>
    public enum CURSOR_TYPE
    {
        SYSTEM_CURSOR = 0,
        GAME_CURSOR,
        HIT_CURSOR,
        FINGER_CURSOR,
        BUILD_CURSOR,
        ATTACK_CURSOR,
        HEAL_CURSOR,
        MENU_CURSOR,
        NONE
    }
    public enum E_ENEMY_TYPES
    {
        ENEMY_SKELETON = 0,
        ENEMY_GOBLIN,
        ENEMY_SUCCUB,
        ENEMY_BOSS,
        ENEMY_WITCH,
        ENEMY_BOAR,
        ENEMY_SCORPION,
        ENEMY_MUMMY,
        ENEMY_SHROOM
    }
    public enum E_PEOPLE_TYPE
    {
        E_WORKER = 0,
        E_HERO,
        E_TIME,
        E_MERCENARY,
        E_WIFE,
        E_DOG,
        E_UNICORN,
        E_KNIGHT,
    }
    public enum E_UPGRADE_TYPE
    {
        E_FOOD_UPGRADE = 0,
        E_MATER_UPGRADE,
        E_PUMP_UPGRADE,
        E_GOLD_UPGRADE,
        E_COLA_UPGRADE,
        E_TOOLS_UPGRADE,
        E_STORAGE_UPGRADE,
        E_WORKER_UPGRADE,
    }
    /// <summary>
    /// With no explicit values NIGHT is 0, so a default or unset weather value is NIGHT, not NONE.
    /// </summary>
    public enum E_WEATHER_TYPE
    {
        NIGHT,
        DROUGHT,
        DUST,
        NONE
    }
    /// <summary>
    /// ABSOLUTE is 0 and is therefore the default; NONE is 2.
    /// </summary>
    public enum IMMUNE_TYPE
    {
        ABSOLUTE,
        ONLY_ALTAR_SPELL,
        NONE,
        EXCLUSIVE
    }

    public enum DIFFICULTY_NAMES
    {
        NORMAL = 0,
        EASY,
        HARD
    }

    /// <summary>
    /// Each value is its own bit, so a cell can hold several at once: ROAD | BUILDING is 5. EMPTY
    /// is 0, and HasFlag(EMPTY) is true for any value, so test for empty with == instead.
    /// </summary>
    [System.Flags]
    [System.Serializable]
    public enum ROAD_CELL_TYPE
    {
        EMPTY = 0,
        ROAD = 1,
        WALL = 2,
        BUILDING = 4
    }

    [System.Serializable]
    public struct Interaction
    {
        public UnityEventFloat StartInteraction;
        public UnityEngine.Events.UnityEvent EndInteraction;
    }

    /// <summary>
    /// RANDOM takes 0, so each MUSICn has the value n + 1, for example MUSIC17 is 18.
    /// </summary>
    public enum LEVEL_MUSIC_TYPE
    {
        RANDOM = 0,
        MUSIC0,
        MUSIC1,
        MUSIC2,
        MUSIC3,
        MUSIC4,
        MUSIC5,
        MUSIC6,
        MUSIC7,
        MUSIC8,
        MUSIC9,
        MUSIC10,
        MUSIC11,
        MUSIC12,
        MUSIC13,
        MUSIC14,
        MUSIC15,
        MUSIC16,
        MUSIC17
    };

    public enum MINIGAME_TYPE
    {
        NONE = 0,
        MiniGame_Icons,
        MiniGame_Tournament,
        MiniGame_Shooting
    };

    public enum PuzzleStatus
    {
        NONE = 0,
        HIDDEN,
        FOUND,
        NOT_FOUND
    };

    /// <summary>
    /// READ_SUCCESS is 0, so a default-initialised result reads as success.
    /// </summary>
    public enum READ_PROFILE_RESULT
    {
        READ_SUCCESS = 0,
        FILE_NOT_FOUND,
        HASH_NOT_FOUND,
        HASH_DOES_NOT_MATCH
    };


    [Serializable]
    public struct StageNeed
    {
        public ResourceList Resources;
    }
    [Serializable]
    public struct StageIncom
    {
        public ResourceList Resources;
        public bool immediately;
    }
    [Serializable]
    public struct StageNeedWorker
    {
        public E_PEOPLE_TYPE workerType;
        public string Animation;
    }
    [Serializable]
    public struct TutorialArrowConfig
    {
        public UnityEngine.UI.Button tipButton;
        public string tipObjectName;
        public CUniversalObject universalObject;
        public int stopCount;
        public bool isHide;
    }
    public delegate void SimpleDelegate();
}

namespace tournament {
    /// <summary>
    /// Values run 0 to 3, with both and none after the two single buttons.
    /// </summary>
    public enum MouseClick {
        left = 0,
        right = 1,
        both = 2,
        none = 3
    }

    public enum HitMenuState {
        TARGETING,
        MISS,
        HIT_SHILD,
        HIT_BODY,
        HIT_HEAD,
        HIT_HEAD_THROUGH_SHILD
    }

    public enum FightResult {
        NONE,
        RIGHT_FALL,
        RIGHT_SHILD,
        RIGHT_SPEAR,
        LEFT_FALL,
        LEFT_SHILD,
        LEFT_SPEAR
    }
}
