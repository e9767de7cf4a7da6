/*
 * Manages the player profile list, shown in a fixed number of slots. Slot names are stored through
 * CProfileManager under "PlayerName" plus the slot index. loadPlayers reads them and drops
 * profiles that fail to load, and fillPlayersName writes the remaining names back into consecutive
 * slots. The selected slot, marked by a "mark" child, drives loading and deletion. New profiles
 * are created through a separate create panel, and closing this panel refreshes the main menu's
 * welcome text, difficulty toggles and settings.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace game
{
    /// <summary>
    /// создание нового профиля
    /// </summary>
    public class NewPlayerPanel : MonoBehaviour
    {
        public CMainMenuScene main;

        public List<Text> players;
        string defaultValue = "%#$!", key = "PlayerName";
        List<string> corrupted_profiles = new List<string>();

        public GameObject create_panel;
        public UnityEngine.UI.Button create_panel_cancel_button, create_panel_ok_button;
        public InputField input_field;

        public Text player_name_button;
        public List<Toggle> modeButtons;
        public GameObject error_panel;

        int activeIndex = 0;
        List<string> playersNames = new List<string>();

        Text mac_inputtext;

        Text mac_inputtext1;

        bool flagNotReSetDifficulty = false;

        void Start()
        {
            // Only letters and digits can be typed; returning '\0' makes the InputField drop the
            // character.
            input_field.onValidateInput += (string input, int charIndex, char addedChar) =>
            {
                return (char.IsLetterOrDigit(addedChar))
               ? addedChar : '\x0';
            };

            mac_inputtext = CommonIncludes.getChildGameObject(input_field.gameObject, "Text").GetComponent<Text>();
            mac_inputtext1 = CommonIncludes.getChildGameObject(input_field.gameObject, "Text1").GetComponent<Text>();
        }

        void OnEnable()
        {

            // There is nothing to select until loadPlayers has filled playersNames.
            if (playersNames.Count == 0)
            {
                return;
            }

            // Selects the slot of the profile now loaded; if no slot matches, slot 0 is selected
            // and its profile is loaded.
            int ind = playersNames.FindIndex(n => n == CProfileManager.getCurentProfileName());
            setActiveIndex(ind >= 0 ? ind : 0);
            if ((ind < 0) && (playersNames.Count > 0))
            {/// активация профиля при отсутсвии таковой:
                CProfileManager.loadProfile(playersNames[activeIndex]);
                print("select profile: " + CProfileManager.getCurentProfileName());
            }
        }

        /// <summary>
        /// Runs when the panel closes, after a profile may have been loaded or created, so the menu
        /// shows that profile's name, difficulty and settings.
        /// </summary>
        void OnDisable()
        {
            reloadPlayerName();
            setActivModeButtons((int)CProfileManager.Difficulty);
            transform.parent.gameObject.GetComponentInChildren<SettingsPanelControl>(true).loadSettings();
        }

        public void configCurrentPlayer()
        {
            loadPlayers();
            // If any profiles failed to load, this panel opens along with an error panel listing
            // their quoted names, using the singular or plural message key. The list is then
            // cleared so the next call does not report them again.
            if (corrupted_profiles.Count > 0)
            {
                GetComponent<GamePanel>().Open();
                Text title = CommonIncludes.getChildGameObject(error_panel, "title").GetComponent<Text>();
                string key = (corrupted_profiles.Count == 1) ? "ErrorSaveGameMessageSingle" : "ErrorSaveGameMessageSeveral";
                title.text = TextReplaceController.getTextWithParameter(key, string.Join(", ", corrupted_profiles.ToArray()));
                StartCoroutine(CommonIncludes.doAfterSeconds(0f, ()=> error_panel.GetComponent<GamePanel>().Open()));
                setActiveIndex(0);
                corrupted_profiles.Clear();
            }

            // With no profile left, the create panel opens, and activateCreatePanel disables its
            // cancel button and Escape so that a profile must be created.
            if (playersNames.Count == 0)
            { /// ёсли сихраненных профилей нету: выводим окно создания:
                GetComponent<GamePanel>().Open();
                activateCreatePanel(true);
            }
            else
            {
                reloadPlayerName();
                setActivModeButtons((int)CProfileManager.Difficulty);
            }
        }

        void loadPlayers()
        {
            playersNames = new List<string>();
            /// загружаем названия профилей:
            for (int a = 0; a < players.Count; a++)
            {
                string loadPlayerName = CProfileManager.GetString(key + a, string.Empty);
                if (loadPlayerName != string.Empty)
                {
                    // Each stored name is test-loaded at NORMAL difficulty; a profile that fails
                    // is reported and deleted instead of listed.
                    if (CProfileManager.loadProfile(loadPlayerName, DIFFICULTY_NAMES.NORMAL, false) == READ_PROFILE_RESULT.READ_SUCCESS)
                    {
                        playersNames.Add(loadPlayerName);
                    }
                    else
                    {
                        corrupted_profiles.Add("\"" + loadPlayerName + "\"");
                        CProfileManager.deleteProfile(loadPlayerName);
                    }
                }
            }
            fillPlayersName();
        }

        /// <summary>
        /// заполняем ячейки ЮИ
        /// </summary>
        void fillPlayersName()
        {
            // Rewrites the stored names so they occupy slots 0..n-1 and removes the keys above
            // them. Example: slots 0 "P1", 1 empty and 2 "P3" become slot 0 "P1" and slot 1 "P3",
            // with slot 2 deleted.
            for (int a = 0; a < players.Count; a++)
            {
                if (a < playersNames.Count)
                {
                    players[a].text = playersNames[a];
                    CProfileManager.SetString(key + a, playersNames[a]);
                }
                else
                {
                    players[a].text = string.Empty;
                    CProfileManager.DeleteKey(key + a);
                }
            }
            if (playersNames.Count >= players.Count)
            {
                CommonIncludes.getChildGameObject(gameObject, "create_button").GetComponent<UnityEngine.UI.Button>().interactable = false;
            }
        }

        public void createNewPlayer()
        {
            var newPlayerName = input_field.text;
            if (newPlayerName == string.Empty)
            {
                return;
            }
            // This is an exact match against the slot texts; OnTextChange already disables OK for
            // matches that differ only in case.
            foreach (var existprofile in players)
            {
                if (existprofile.text == newPlayerName)
                {
                    return;
                }
            }
            // When every slot is used, the name is not added and the panel just closes.
            if (playersNames.Count < players.Count)
            {
                playersNames.Add(newPlayerName);
                fillPlayersName();
                CProfileManager.createProfile(newPlayerName);
                // just_created_profile is set in the new profile before it is saved.
                CProfileManager.setProperty("just_created_profile", 1);
                CProfileManager.saveProfile();
                setActiveIndex(playersNames.Count - 1);
                if (playersNames.Count >= players.Count)
                {
                    CommonIncludes.getChildGameObject(gameObject, "create_button").GetComponent<UnityEngine.UI.Button>().interactable = false;
                }

            }
            activateCreatePanel(false);

            ///очищаем текст, иначе он записываеться при включении панели:
            input_field.text = string.Empty;
        }

        public void loadSelectedPlayer()
        {
            // Loads only when the selected profile differs from the current one; Close then takes
            // effect only if this panel is current.
            if (playersNames[activeIndex] != CProfileManager.getCurentProfileName())
            {
                CProfileManager.loadProfile(playersNames[activeIndex]);
                print("select profile: " + CProfileManager.getCurentProfileName());
            }

            GetComponent<GamePanel>().Close();
        }

        public void deleteSelectedPlayer()
        {
            if (activeIndex >= playersNames.Count)
            {
                ///Должно быть пустое имя, но на всякий случай:
                return;
            }

            string removeName = playersNames[activeIndex];
            playersNames.Remove(removeName);

            CProfileManager.deleteProfile(removeName);
            // Blanking the key makes the next loadPlayers skip this slot and close the gap.
            CProfileManager.SetString(key + activeIndex, string.Empty);


            /// Если удалили активный-текущий(значит остались и другие), то продолжаем игру на предыдущем:
            if (removeName == CProfileManager.getCurentProfileName() && playersNames.Count > 0)
            {
                // This indexes into the list after removal. Example: deleting index 2 of three
                // profiles loads index 1; deleting index 0 loads the profile that has moved into
                // index 0.
                int nextIndex = (activeIndex > 0) ? activeIndex - 1 : 0;
                CProfileManager.loadProfile(playersNames[nextIndex]);
            }

            // Rebuilds the list from storage, opening the create panel if nothing is left;
            // OnEnable then reselects the current profile's slot.
            configCurrentPlayer();
            OnEnable();

            if (playersNames.Count < players.Count)
            {
                CommonIncludes.getChildGameObject(gameObject, "create_button").GetComponent<UnityEngine.UI.Button>().interactable = true;
            }
        }

        public void setActiveIndex(int index)
        {
            // Out-of-range indexes are ignored, which also keeps empty slots from being selected.
            if ((index >= 0) && (index < playersNames.Count))
            {
                CommonIncludes.getChildGameObject(players[activeIndex].transform.parent.gameObject, "mark").SetActive(false);
                activeIndex = index;
                CommonIncludes.getChildGameObject(players[activeIndex].transform.parent.gameObject, "mark").SetActive(true);
            }
        }

        void setActivModeButtons(int index)
        {
            // While the flag is set, resetDifficulty returns early, so setting the toggles here
            // does not change the stored difficulty.
            flagNotReSetDifficulty = true;
            for (int a = 0; a < modeButtons.Count; a++)
            {
                modeButtons[a].isOn = (index == a);
            }
            flagNotReSetDifficulty = false;
        }

        public void resetDifficulty(int index)
        {
            if (flagNotReSetDifficulty)
            {
                return;
            }
            // These four settings are read before the Difficulty switch and written back after it,
            // so they keep their values across difficulties.
            int vol = CProfileManager.getProperty("sound_volume");
            int musvol = CProfileManager.getProperty("music_volume");
            int cur = CProfileManager.getProperty("isSystemCursor");
            int hint = CProfileManager.getProperty("isShowHint");
            CProfileManager.Difficulty = (DIFFICULTY_NAMES)index;
            CProfileManager.setProperty("sound_volume", vol);
            CProfileManager.setProperty("music_volume", musvol);
            CProfileManager.setProperty("isSystemCursor", cur);
            CProfileManager.setProperty("isShowHint", hint);
            CProfileManager.saveProfile();
        }

        public void reloadPlayerName()
        {
            var player = CProfileManager.getCurentProfileName();
            player_name_button.text = TextReplaceController.getTextWithParameter("MainMenu_WelcomeTxt", player);
        }

        public void activateCreatePanel(bool isActivate)
        {
            if (isActivate)
            {
                create_panel.GetComponent<GamePanel>().Open();
                // The default "Player" name is offered only for the first profile.
                input_field.text = playersNames.Count == 0 ? TextReplaceController.getTextByKey("Player") : string.Empty;
                input_field.ActivateInputField();
                create_panel_cancel_button.interactable = playersNames.Count > 0;
                // With no profile yet, cancel and Escape are disabled so that a profile must be
                // created.
                main.isIgnorEsc = playersNames.Count <= 0;
                // Sets the OK button state for the prefilled text.
                OnTextChange();
            }
            else
            {
                create_panel.GetComponent<GamePanel>().Close();
                main.isIgnorEsc = false;
            }

         }


        public void OnTextChange()
        {
            // OK is enabled only for non-empty text that matches no slot name, ignoring case.
            create_panel_ok_button.interactable = input_field.text.Length > 0;
            for (int i = 0; i < players.Count; i++)
            {
                if (players[i].text.ToLower() == input_field.text.ToLower())
                {
                    create_panel_ok_button.interactable = false;
                }
            }
        }
    }
}
