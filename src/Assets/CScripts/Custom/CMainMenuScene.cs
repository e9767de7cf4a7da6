/*
 * Drives the main menu. On start, it has the player panel set up the current profile and the
 * settings panel load its values, and it shows an attention marker while the profile's
 * puzzle_attention flag is set. Escape closes the current GamePanel unless isIgnorEsc is set. The
 * map buttons store a level number in GameController before loading MapScene, and the hint methods
 * position and fill a shared bubble.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;


namespace game
{
    /// <summary>
    /// Main menu scene
    /// </summary>
    public class CMainMenuScene : MonoBehaviour
    {
        public Text playerName;

        /// <summary>
        /// Set while a panel must not be dismissed with Escape: by isMapPresetGood on the first
        /// play press, and by NewPlayerPanel when no profile exists yet.
        /// </summary>
        public bool isIgnorEsc;

        [SerializeField]
        GamePanel collection_close_panel, game_mode_panel;

        public GameObject bubble;
        Text bubble_text;
        public List<RectTransform> SE_button_pos;
        static bool first_time_open = false;

        bool first_play_press = false;

        void Start()
        {
            first_time_open = true;
            // Passing true finds the Text even while the bubble is inactive; the same applies to
            // the two panel lookups below.
            bubble_text = bubble.GetComponentInChildren<Text>(true);

            gameObject.GetComponentInChildren<NewPlayerPanel>(true).configCurrentPlayer();
            gameObject.GetComponentInChildren<SettingsPanelControl>(true).loadSettings();


            if (CProfileManager.getProperty("puzzle_attention") != 0)
            {
                CommonIncludes.getChildGameObject(gameObject, "attention").SetActive(true);
            }
        }

        void reloadPlayerName()
        {
            var player = CProfileManager.getCurentProfileName();
            playerName.text = TextReplaceController.getTextWithParameter("MainMenu_WelcomeTxt", player);
        }

        void Update()
        {
            if ((!isIgnorEsc) && Input.GetKeyDown(KeyCode.Escape))
            {
                GamePanel.CloseCurentPanel();
            }
        }

        public void quitGame()
        {
            Application.Quit();
        }

        /// <summary>
        /// Open map in collection mode
        /// </summary>
        public void moveToMapSceneCollection()
        {
            // Collection mode needs the collect_levels_enable profile flag unless map cheats are
            // on; otherwise an explanatory panel opens and the scene does not change.
            if (CProfileManager.getProperty("collect_levels_enable") == 0 && !GameController.isMapCheats)
            {
                collection_close_panel.Open();
                return;
            }
            GameController.Current_level_number = 51;
            moveToScene("MapScene");
        }

        /// <summary>
        /// Open map in usual mode
        /// </summary>
        public void moveToMapSceneStandart()
        {
            if (!isMapPresetGood())
            {
                return;
            }
            GameController.Current_level_number = 1;
            moveToScene("MapScene");
        }

        public void moveToScene(string scene_name)
        {
            CSoundManager.buttonClick();
            CSceneManager.Instance.moveToScene(scene_name);
        }

        /// <summary>
        /// Returns false only on a profile's first play press. It records first_play_press in the
        /// saved profile, locks Escape, and opens the game mode panel with only its continue button
        /// showing, so the map is not loaded on that press.
        /// </summary>
        bool isMapPresetGood()
        {
            if (CProfileManager.getProperty("first_play_press") == 0)
            {
                first_play_press = true;
                CProfileManager.setProperty("first_play_press", 1);
                CProfileManager.saveProfile();
                isIgnorEsc = true;
                CommonIncludes.getChildGameObject(game_mode_panel.gameObject, "buttons").SetActive(false);
                CommonIncludes.getChildGameObject(game_mode_panel.gameObject, "close_button").SetActive(false);
                CommonIncludes.getChildGameObject(game_mode_panel.gameObject, "continue_button").SetActive(true);
                game_mode_panel.Open();
                return false;
            }
            return true;
        }

        public void showHint(GameObject button)
        {
            bubble.transform.position = button.transform.position;
            bubble.SetActive(true);
        }

        public void setHintText(string text)
        {
            // text is a localization key, not display text.
            bubble_text.text = TextReplaceController.getTextByKey(text);
        }

        public void hideHint()
        {
            bubble.SetActive(false);
        }
    }
}
