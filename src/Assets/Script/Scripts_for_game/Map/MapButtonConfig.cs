/*
 * Inspector-set data for a map button, with no logic of its own.
 */
using UnityEngine;

namespace game
{
    public class MapButtonConfig : MonoBehaviour
    {
        public int MinimumNeedLevel;
        public bool HasPuzzlePart;
        public string GoToSceneName;
        public MINIGAME_TYPE MiniGameType;
        public bool IsStandardEdition = true;
    }
}
