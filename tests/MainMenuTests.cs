/*
 * Tests the main menu by working its named UI objects the way a player would, then restarting the
 * scene with play.Start to check what was saved. Press flips a toggle or invokes a button and runs
 * a frame. Key presses and releases a key over two frames. Create types a name into the create
 * panel, and Players builds a menu with the given players, selecting the last one. Slots reads the
 * five saved PlayerName keys, so the tests can check how deleted players close up the list. The
 * profile, difficulty and sound settings live in static managers and stay readable after a
 * restart.
 */
using System;
using System.IO;
using System.Linq;
using game;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class MainMenuTests
    {
        /// <summary>
        /// GameObject.Find returns only active objects, so this tells whether a panel or button is
        /// currently shown.
        /// </summary>
        static bool Shown(string name) { return GameObject.Find(name) != null; }

        /// <summary>
        /// Reads the first Text found under the object.
        /// </summary>
        static string Label(string name) { return GameObject.Find(name).GetComponentInChildren<Text>().text; }

        static void Press(string name)
        {
            GameObject go = GameObject.Find(name);
            Toggle toggle = go.GetComponent<Toggle>();
            // Setting isOn to a new value raises the toggle's onValueChanged, as a click would.
            if (toggle != null)
                toggle.isOn = !toggle.isOn;
            else
                go.GetComponent<Button>().onClick.Invoke();
            Host.Frame();
        }

        static void Key(KeyCode key)
        {
            Host.KeyDown(key);
            Host.Frame();
            Host.KeyUp(key);
            Host.Frame();
        }

        // creates a player through the create panel, as the player types the name and presses OK
        static void Create(string name)
        {
            // The create panel may already be open, for example when there are no players yet. In
            // that case the create button is not pressed.
            if (!Shown("create_panel"))
                Press("create_button");
            InputField field = GameObject.Find("input_field").GetComponent<InputField>();
            // Clears the field's default text ("Player") so only the typed name remains.
            field.text = "";
            foreach (char c in name)
                field.Type(c);
            Press("create_ok_button");
        }

        // the main menu of a new game with these players, the last one chosen
        static Play Players(params string[] names)
        {
            var play = new Play("MainMenuScene");
            Host.Frame();
            foreach (string name in names)
                Create(name);
            Press("select_button");
            return play;
        }

        static string[] Slots()
        {
            // Reads five slots, PlayerName0 to PlayerName4. An empty slot reads as "".
            return Enumerable.Range(0, 5).Select(i => CProfileManager.GetString("PlayerName" + i, "")).ToArray();
        }

        [Fact]
        public void TextsOfTheSceneAndOfTheCodeComeFromTheDictionary()
        {
            using (var play = new Play("MainMenuScene"))
            {
                Host.Frame();
                Assert.Equal("Play", Label("play_button"));
                Assert.Equal("Player", GameObject.Find("input_field").GetComponent<InputField>().text);
                // #p and similar parameters are filled by getTextWithParameter. getTextByKey
                // returns the text with "#p" left in it.
                Assert.Equal("Welcome, Ann!", TextReplaceController.getTextWithParameter("MainMenu_WelcomeTxt", "Ann"));
                Assert.Equal("Level #p", TextReplaceController.getTextByKey("Level"));
                // An unknown key comes back as the key itself.
                Assert.Equal("No_such_key", TextReplaceController.getTextByKey("No_such_key"));
                // The log must hold a DllNotFoundException among its entries.
                Assert.Contains(Host.Log, e => e.exception is DllNotFoundException);
                Play.Clean();
            }
        }

        [Fact]
        public void PlayersAreCreatedChosenDeletedAndKeptAcrossARestart()
        {
            using (var play = new Play("MainMenuScene"))
            {
                Host.Frame();
                // With no players saved, the menu opens on the create panel.
                Assert.True(Shown("create_panel"));
                Create("Ann");
                Create("Bob");
                Create("C-i d"); // the name keeps only letters and digits
                Press("player0");
                Press("select_button");
                Assert.Equal("Welcome, Ann!", Label("player_button"));
                Press("player_button");
                Press("player1");
                // Deleting Bob from the middle closes up the list, so Cid moves to slot 1.
                Press("delete_button");
                Press("select_button");
                Assert.Equal(new[] { "Ann", "Cid", "", "", "" }, Slots());

                play.Start("MainMenuScene");
                Host.Frame();
                // After the restart the saved choice is kept: the player list stays closed, Ann is
                // welcomed and Bob's profile file is gone.
                Assert.False(Shown("players_panel"));
                Assert.Equal("Welcome, Ann!", Label("player_button"));
                Assert.Equal(new[] { "Ann", "Cid", "", "", "" }, Slots());
                Assert.False(File.Exists(Path.Combine(play.DataPath, "profiles", "Bob.profile")));
                Play.Clean();
            }
        }

        [Fact]
        public void ModeTogglesSetTheDifficultyAndCarryTheSettingsOver()
        {
            using (var play = Players("Ann"))
            {
                Press("settings_button");
                GameObject.Find("music_slider").GetComponent<Slider>().value = 0.3f;
                Key(KeyCode.Escape);
                Press("mode_button");
                Press("hard_toggle");
                Assert.Equal(DIFFICULTY_NAMES.HARD, CProfileManager.Difficulty);
                // Turning hard on turns normal off, so only one difficulty toggle is on at a time.
                Assert.False(GameObject.Find("normal_toggle").GetComponent<Toggle>().isOn);
                // A slider value of 0.3 is stored as 30. Escape closed the settings before the
                // mode was changed, and the value was kept.
                Assert.Equal(30, CProfileManager.getProperty("music_volume"));

                play.Start("MainMenuScene");
                Host.Frame();
                Assert.Equal(DIFFICULTY_NAMES.HARD, CProfileManager.Difficulty);
                Press("mode_button");
                Assert.True(GameObject.Find("hard_toggle").GetComponent<Toggle>().isOn);
                Play.Clean();
            }
        }

        [Fact]
        public void PlayOpensTheGameModePanelOnceThenGoesToTheMap()
        {
            using (var play = Players("Ann"))
            {
                Press("play_button");
                // The first Play opens the game mode panel with only Continue: no close button and
                // no buttons group.
                Assert.True(Shown("continue_button") && !Shown("close_button") && !Shown("buttons"));
                Press("continue_button");
                Assert.Equal("MapScene", Play.Scene);

                play.Start("MainMenuScene");
                Host.Frame();
                // After the restart, Play goes straight to the map and resets a level number of 7
                // to 1.
                GameController.Current_level_number = 7;
                Press("play_button");
                Assert.Equal("MapScene", Play.Scene);
                Assert.Equal(1, GameController.Current_level_number);
                Play.Clean();
            }
        }

        [Fact]
        public void CollectionIsClosedUntilEnabledEscClosesThePanelAndTheMarkShowsNewPuzzlePieces()
        {
            using (var play = Players("Ann"))
            {
                Press("collection_button");
                // Collections are closed by default. The button opens collection_close_panel, and
                // Escape hides it again.
                Assert.True(Shown("collection_close_panel"));
                Key(KeyCode.Escape);
                Assert.False(Shown("collection_close_panel"));
                Assert.False(Shown("attention"));

                // These properties are saved before the restart so the new scene loads them. Then
                // the attention mark shows, and the button leads to the map at level 51.
                CProfileManager.setProperty("collect_levels_enable", 1);
                CProfileManager.setProperty("puzzle_attention", 1);
                CProfileManager.saveProfile();
                play.Start("MainMenuScene");
                Host.Frame();
                Assert.True(Shown("attention"));
                Press("collection_button");
                Assert.Equal("MapScene", Play.Scene);
                Assert.Equal(51, GameController.Current_level_number);
                Play.Clean();
            }
        }

        [Fact]
        public void SettingsApplyAtOnceAreSavedOnCloseAndLoadedOnTheNextStart()
        {
            using (var play = Players("Ann"))
            {
                Assert.NotNull(Cursor.current);
                Press("settings_button");
                GameObject.Find("sound_slider").GetComponent<Slider>().value = 0.5f;
                Press("cursor_toggle");
                Press("hints_toggle");
                Press("full_screen_toggle");
                // The changes take effect at once (volume, cursor, full screen) but are saved only
                // on OK, so isSystemCursor still reads 0 here.
                Assert.Equal(0.5f, CSoundManager.soundVolume);
                Assert.Null(Cursor.current);
                Assert.False(Screen.fullScreen);
                Assert.Equal(0, CProfileManager.getProperty("isSystemCursor"));
                Press("settings_ok_button");
                // A volume of 0.5 is stored as 50, the cursor toggle as 1 and the hint toggle as
                // 0.
                Assert.Equal(new[] { 50, 1, 0 }, new[] { "sound_volume", "isSystemCursor", "isShowHint" }.Select(CProfileManager.getProperty));

                play.Start("MainMenuScene");
                Host.Frame();
                Assert.Equal(0.5f, CSoundManager.soundVolume);
                Assert.Null(Cursor.current);
                Press("settings_button");
                Assert.False(GameObject.Find("hints_toggle").GetComponent<Toggle>().isOn);
                Assert.False(GameObject.Find("full_screen_toggle").GetComponent<Toggle>().isOn);
                Play.Clean();
            }
        }

        [Fact]
        public void MusicOfTheScenePlaysAtTheProfilesVolumeAndButtonsClick()
        {
            using (var play = Players("Ann"))
            {
                // A music_volume of 40 is saved and the scene restarted, so the music source
                // starts at 40 / 100 = 0.4.
                CProfileManager.setProperty("music_volume", 40);
                CProfileManager.saveProfile();
                play.Start("MainMenuScene");
                Host.Frame();
                // The first AudioSource plays the scene's music. The second plays the click when a
                // button is pressed.
                AudioSource[] sound = Play.Find<CSoundManager>().GetComponents<AudioSource>();
                Assert.True(sound[0].isPlaying);
                Assert.Equal("main_menu", sound[0].clip.name);
                Assert.Equal(0.4f, sound[0].volume);
                Assert.False(sound[1].isPlaying);
                Press("settings_button");
                Assert.True(sound[1].isPlaying);
                Assert.Equal("click", sound[1].clip.name);
                Play.Clean();
            }
        }

        [Fact]
        public void AProfileWhoseFileWasChangedIsRefusedReportedAndDeleted()
        {
            using (var play = Players("Ann", "Bob"))
            {
                string file = Path.Combine(play.DataPath, "profiles", "Bob.profile");
                // Changing one value in the file without updating the rest makes loadProfile
                // report HASH_DOES_NOT_MATCH.
                File.WriteAllText(file, File.ReadAllText(file).Replace("sound_volume 100", "sound_volume 90"));
                Assert.Equal(READ_PROFILE_RESULT.HASH_DOES_NOT_MATCH, CProfileManager.loadProfile("Bob", DIFFICULTY_NAMES.NORMAL, false));

                play.Start("MainMenuScene");
                Host.Frame();
                // On restart the damaged profile is reported by name, removed from the slots and
                // deleted from disk, and Ann becomes the current player.
                Assert.Equal("The saved game of player \"Bob\" is damaged and has been deleted.", Label("error_panel"));
                Assert.Equal(new[] { "Ann", "", "", "", "" }, Slots());
                Assert.False(File.Exists(file));
                Assert.Equal("Ann", CProfileManager.getCurentProfileName());
                Play.Clean();
            }
        }

        [Fact]
        public void DeletingTheChosenPlayerChoosesTheOneBeforeItAndClosesUpTheSlots()
        {
            using (var play = Players("Ann", "Bob", "Cid"))
            {
                Press("player_button");
                // Bob, in slot 1, is chosen and then deleted, so the choice moves to Ann, the
                // player before him, and Cid closes up into slot 1.
                Press("player1");
                Press("select_button");
                Press("player_button");
                Press("delete_button");
                Assert.Equal("Ann", CProfileManager.getCurentProfileName());
                Assert.Equal(new[] { "Ann", "Cid", "", "", "" }, Slots());
                // Two more deletes empty every slot, and the create panel opens again.
                Press("delete_button");
                Press("delete_button");
                Assert.Equal(new[] { "", "", "", "", "" }, Slots());
                Assert.True(Shown("create_panel"));
                Play.Clean();
            }
        }

        [Fact]
        public void EachDifficultyKeepsItsOwnProgress()
        {
            using (var play = Players("Ann"))
            {
                // Medal 3 is saved on normal. Easy starts with its own value of 0 and saves 1.
                // Switching back to normal shows 3 again, and loading easy directly still gives 1.
                CProfileManager.setProperty("level1_medal", 3);
                CProfileManager.saveProfile();
                Press("mode_button");
                Press("easy_toggle");
                Assert.Equal(0, CProfileManager.getProperty("level1_medal"));
                CProfileManager.setProperty("level1_medal", 1);
                CProfileManager.saveProfile();

                Press("normal_toggle");
                Assert.Equal(3, CProfileManager.getProperty("level1_medal"));
                Assert.Equal(READ_PROFILE_RESULT.READ_SUCCESS, CProfileManager.loadProfile("Ann", DIFFICULTY_NAMES.EASY));
                Assert.Equal(1, CProfileManager.getProperty("level1_medal"));
                Play.Clean();
            }
        }
    }
}
