/*
 * Shows a puzzle piece once per level and records its collection in the player profile. On enable
 * it hides itself if this level's piece was already taken. Clicking it advances its object's
 * stage, shows the level's puzzle panel for 4 seconds and saves the profile. On the very first
 * collection the click also shows a first-time text and sets attention flags.
 */
namespace game
{
    using System.Collections;
    using UnityEngine;

    public class PuzzlePart : MonoBehaviour
    {
        private int current_level = 1;

        void OnEnable()
        {
            current_level = GameController.Current_level_number;
            // Level number 0 skips the profile check, so the piece stays visible.
            if (current_level == 0)
            {
                return;
            }
            if (CProfileManager.getProperty("puzzle_part" + current_level) != 0)
            {
                gameObject.SetActive(false);
            }
        }
        /// <summary>
        /// Static, so it can run on any MonoBehaviour; here it runs on this piece.
        /// </summary>
        public static IEnumerator showPanel(GameObject panel)
        {
            panel.SetActive(true);
            yield return new WaitForSeconds(4);
            panel.SetActive(false);
        }
        public void OnMouseUp()
        {
            // Clicks are ignored while time is stopped.
            if (Time.timeScale == 0)
            {
                return;
            }
            gameObject.GetComponent<CUniversalObject>().GoToNextStage();
            GameObject puzzle_panel = CommonIncludes.getChildGameObject(CLevelController.Instance.gameObject, "new_puzzle_panel");
            // The "first_puzzle" flag is set here, so the "text_first" child is activated only on
            // the first collection across all levels.
            if (CProfileManager.getProperty("first_puzzle") == 0)
            {
                CProfileManager.setProperty("first_puzzle", 1);
                CProfileManager.setProperty("puzzle_attention", 1);
                CommonIncludes.getChildGameObject(puzzle_panel, "text_first").SetActive(true);
            }
            StartCoroutine(showPanel(puzzle_panel));
            // The key combines "puzzle_part" with the level number, such as "puzzle_part3", and is
            // the same key OnEnable checks.
            CProfileManager.setProperty("puzzle_part" + current_level, 1);
            CProfileManager.saveProfile();
        }
    }
}
