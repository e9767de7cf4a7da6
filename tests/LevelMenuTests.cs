/*
 * Checks Level_1's menus, dialogs, tutorial, inventory, profile bonuses, puzzle piece and cheats
 * by pressing keys and invoking buttons, then asserting on UI state, Time.timeScale, profile
 * properties and stock. StartLevel opens Level_1, creates a profile only when hints is true, and
 * passes the opening dialog through EndDialog, so most tests begin in live play. Tests that
 * inspect the opening dialog, or need setup before it closes, build their Play themselves. One
 * test repeats the menu and cheat checks on Level_3.
 */
using System.Linq;
using game;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Example.Scenes;
using static Tests.LevelTests;
namespace Tests
{
    // Level_1's menus and helpers: the in-game menu, the opening and end dialog, tutorial entries and the hint chain,
    // the inventory with the sandglass from the chest, profile bonuses, the puzzle piece and the cheats.
    public class LevelMenuTests : InLevel
    {
        /// <summary>
        /// UI text is compared with getTextByKey results rather than literal strings.
        /// </summary>
        static string Say(string key) { return TextReplaceController.getTextByKey(key); }
        /// <summary>
        /// Passing true makes inactive buttons, such as those in a hidden menu, findable as well;
        /// First throws when no button has the name.
        /// </summary>
        static Button Btn(string name) { return Level.GetComponentsInChildren<Button>(true).First(b => b.name == name); }
        /// <summary>
        /// activeInHierarchy makes a bubble count as hidden when any parent is inactive; the Find
        /// calls return null if TutorialCanvas or the hint path is gone, so a removed hint is
        /// checked with GameObject.Find instead.
        /// </summary>
        static bool Shown(string hint) { return GameObject.Find("TutorialCanvas").transform.Find(hint + "/bubble").gameObject.activeInHierarchy; }

        /// <summary>
        /// A frame follows both the key-down and the key-up, so each edge gets its own frame.
        /// </summary>
        static void Press(KeyCode key)
        {
            Host.KeyDown(key);
            Host.Frame();
            Host.KeyUp(key);
            Host.Frame();
        }

        static Play StartLevel(bool hints = false)
        {
            var play = new Play("Level_1");
            // Creating a profile is what turns the tutorial on in these tests; without one the
            // tutorial panel stays hidden.
            if (hints)
                CProfileManager.createProfile("Ann");
            EndDialog();
            return play;
        }

        [Fact]
        public void EscPausesInTheMenuAndExitGoesToTheMapAfterTheConfirmPanel()
        {
            using (var play = StartLevel())
            {
                // The first Escape opens the menu, sets the time scale to 0 and counts as a
                // visible UI panel; the second closes the menu and restores 1.
                Press(KeyCode.Escape);
                Assert.True(Level.in_game_menu.activeSelf);
                Assert.Equal(0f, Time.timeScale);
                Assert.True(Level.isUIPanelVisible());
                Press(KeyCode.Escape);
                Assert.False(Level.in_game_menu.activeSelf);
                Assert.Equal(1f, Time.timeScale);

                Btn("menu_button").onClick.Invoke();
                Btn("exit_button").onClick.Invoke();
                GameObject confirm = Level.in_game_menu.transform.Find("simple_panel").gameObject;
                Assert.Equal(Say("MapSceneMessage"), confirm.transform.Find("title").GetComponent<Text>().text);
                // Escape here closes only the confirm panel and leaves the menu open; exit
                // followed by yes then reaches MapScene with the time scale back at 1.
                Press(KeyCode.Escape);
                Assert.False(confirm.activeSelf);
                Assert.True(Level.in_game_menu.activeSelf);
                Btn("exit_button").onClick.Invoke();
                Btn("yes_button").onClick.Invoke();
                play.Until(() => Play.Scene != "Level_1");
                Assert.Equal("MapScene", Play.Scene);
                Assert.Equal(1f, Time.timeScale);
                Play.Clean();
            }
        }

        [Fact]
        public void ContinueClosesTheMenuAndRestartReloadsTheLevel()
        {
            using (var play = StartLevel())
            {
                // The first controller is kept so the restart can be shown to build a new
                // instance.
                CLevelController first = Level;
                Btn("menu_button").onClick.Invoke();
                Btn("continue_button").onClick.Invoke();
                Assert.False(Level.in_game_menu.activeSelf);
                Assert.Equal(1f, Time.timeScale);

                Btn("menu_button").onClick.Invoke();
                Btn("restart_button").onClick.Invoke();
                // No on the restart confirm keeps the menu open; yes reloads, and after two frames
                // the new instance shows its opening dialog because EndDialog is not called again.
                Btn("no_button").onClick.Invoke();
                Assert.True(Level.in_game_menu.activeSelf);
                Btn("restart_button").onClick.Invoke();
                Btn("yes_button").onClick.Invoke();
                Host.Frame();
                Host.Frame();
                Assert.Equal("Level_1", Play.Scene);
                Assert.NotSame(first, Level);
                Assert.True(Level.GetComponent<CDialog>().dialog_panel.activeSelf);
            }
        }

        [Fact]
        public void TheOpeningDialogShowsItsLinesInTurnWhileTheGameIsPaused()
        {
            // The Play is built directly so the opening dialog is still up and the game paused.
            using (new Play("Level_1"))
            {
                Host.Frame();
                CDialog dialog = Level.GetComponent<CDialog>();
                Assert.True(dialog.dialog_panel.activeSelf);
                Assert.True(Level.game_pause);
                Assert.Equal(0f, Time.timeScale);
                Assert.Equal(Say("level1_dialog1"), dialog.bubble_left.GetComponentInChildren<Text>().text);
                Assert.False(dialog.bubble_right.activeSelf);
                Assert.Same(Art("d_king"), dialog.pers_left.sprite);
                // Each ClickScreen advances one line: the king speaks on the left with the right
                // bubble hidden, then the hero on the right, and the second click closes the panel
                // and unpauses.
                ClickScreen();
                Assert.Equal(Say("level1_dialog2"), dialog.bubble_right.GetComponentInChildren<Text>().text);
                Assert.False(dialog.bubble_left.activeSelf);
                Assert.Same(Art("d_hero"), dialog.pers_right.sprite);
                ClickScreen();
                Assert.False(dialog.dialog_panel.activeSelf);
                Assert.False(Level.game_pause);
                Assert.Equal(1f, Time.timeScale);
                Play.Clean();
            }
        }

        [Fact]
        public void TheEndDialogPlaysOnce()
        {
            using (StartLevel())
            {
                CDialog dialog = Level.GetComponent<CDialog>();
                dialog.showEndLevelDialog();
                Host.Frame();
                Assert.True(Level.game_pause);
                Assert.Equal(Say("level1_end_dialog1"), dialog.bubble_left.GetComponentInChildren<Text>().text);
                Assert.Same(Art("d_king"), dialog.pers_left.sprite);
                ClickScreen();
                Assert.Equal(Say("level1_end_dialog2"), dialog.bubble_right.GetComponentInChildren<Text>().text);
                Assert.Same(Art("d_hero"), dialog.pers_right.sprite);
                ClickScreen();
                Assert.False(dialog.dialog_panel.activeSelf);
                Assert.Equal(1f, Time.timeScale);
                // A second call after the dialog closed leaves the panel hidden, so the end dialog
                // plays only once per level.
                dialog.showEndLevelDialog();
                Assert.False(dialog.dialog_panel.activeSelf);
                Play.Clean();
            }
        }

        [Fact]
        public void TutorialEntriesShowTheirHintsInTurnAsTheirObjectsGetThere()
        {
            using (var play = StartLevel(hints: true))
            {
                GameObject panel = Level.tutorial_panel;
                GameObject arrow = GameObject.Find("Tutorial").transform.Find("entry1/arrow").gameObject;
                play.Run(0.2f);
                // The first entry shows the tutorial_field text and its arrow, and closing hides
                // both.
                Assert.Equal(Say("tutorial_field"), panel.GetComponentInChildren<Text>().text);
                Assert.True(arrow.activeSelf);
                Btn("close_button").onClick.Invoke();
                Assert.False(panel.activeSelf);
                Assert.False(arrow.activeSelf);

                // Clicking the field brings the panel back once the field is at stage 2 with the
                // tutorial_tree text, and clicking the tree hides it while the tree enters grow.
                Play.Click(Uni("field"));
                play.Until(() => panel.activeSelf);
                Assert.Equal(2, Uni("field").config.current_stage);
                Assert.Equal(Say("tutorial_tree"), panel.GetComponentInChildren<Text>().text);
                Play.Click(Uni("tree"));
                play.Until(() => !panel.activeSelf);
                Assert.Equal("grow", Uni("tree").config.getCurrentStage().StageName);
                Play.Clean();
            }
        }

        [Fact]
        public void WithHintsOffInTheProfileNoTutorialShows()
        {
            using (var play = StartLevel())
            {
                // Without a profile the field reaches stage 3 with no tutorial panel, although the
                // entry2 object stays active.
                Play.Click(Uni("field"));
                play.Until(() => Uni("field").config.current_stage == 3);
                Assert.False(Level.tutorial_panel.activeSelf);
                Assert.True(GameObject.Find("Tutorial").transform.Find("entry2").gameObject.activeSelf);
            }
        }

        [Fact]
        public void TheHintChainPointsAtTheWellThenAtTheMenuButton()
        {
            using (var play = StartLevel())
            {
                Host.Frame();
                Assert.True(Shown("hint1"));
                Assert.False(Shown("hint2"));
                // Two arrows exist but only one image is enabled, and one arrow sits under the
                // menu button.
                CTutorialArrow[] arrows = Object.FindObjectsOfType<CTutorialArrow>();
                Assert.Equal(2, arrows.Length);
                Assert.Equal(1, arrows.Count(a => a.GetComponentInChildren<Image>().enabled));
                Assert.Contains(arrows, a => a.transform.parent == Btn("menu_button").transform);

                Play.Click(Uni("well"));
                play.Run(0.1f);
                // Clicking the well removes hint1 entirely; Unity's bool conversion turns the null
                // from GameObject.Find into false.
                Assert.False(GameObject.Find("hint1"));
                Assert.True(Shown("hint2"));
                Assert.True(Btn("menu_button").GetComponentsInChildren<CTutorialArrow>().Single().GetComponentInChildren<Image>().enabled);
                Btn("menu_button").onClick.Invoke();
                Host.Frame();
                Assert.False(GameObject.Find("hint2"));
                Play.Clean();
            }
        }

        [Fact]
        public void TheSkipPanelTurnsTheHintsOffAndNoKeepsThem()
        {
            using (var play = StartLevel())
            {
                Host.Frame();
                GameObject skip = GameObject.Find("TutorialCanvas").transform.Find("Skip_tutorial").gameObject;
                Button hintSkip = GameObject.Find("hint1").transform.Find("skip_button").GetComponent<Button>();
                // Choosing no keeps hint1 showing; choosing yes hides it, removes every arrow, and
                // stops hint2 from appearing after the well click.
                hintSkip.onClick.Invoke();
                skip.transform.Find("body/no_button").GetComponent<Button>().onClick.Invoke();
                Assert.False(skip.activeSelf);
                Assert.True(Shown("hint1"));

                hintSkip.onClick.Invoke();
                skip.transform.Find("body/yes_button").GetComponent<Button>().onClick.Invoke();
                Host.Frame();
                Assert.False(Shown("hint1"));
                Assert.Empty(Object.FindObjectsOfType<CTutorialArrow>());
                Play.Click(Uni("well"));
                play.Run(0.5f);
                Assert.False(Shown("hint2"));
            }
        }

        [Fact]
        public void TheSandglassFromTheChestFreezesTheStarTimerForItsTimeAndIsUsedUp()
        {
            using (var play = StartLevel())
            {
                // The stones are cleared first, then the chest click yields one sandglass item
                // with an enabled button.
                Play.Click(Uni("stones"));
                play.Until(() => Uni("stones").config.current_stage == -1);
                Play.Click(Uni("chest"));
                game.InventoryObject item = null;
                play.Until(() => (item = Level.GetComponentInChildren<game.InventoryObject>()) != null);
                Assert.Same(Sandglass, item.icon_image.sprite);
                Assert.Equal("1", item.count_text.text);
                Assert.True(item.button.enabled);

                CLevelTiming timing = CLevelTiming.Instance;
                Image gold = timing.gold_image.GetComponent<Image>();
                // With the freeze set to 10 seconds, the gold fill is unchanged after 9.5 seconds;
                // after another second (10.5 in total) the icon is off and the fill has dropped.
                Play.Find<FreezeTimer>().timer = 10f;
                item.button.onClick.Invoke();
                Assert.False(item.gameObject.activeSelf);
                // GetComponentInChildren skips inactive objects by default, so the used item, now
                // inactive, is no longer found.
                Assert.Null(Level.GetComponentInChildren<game.InventoryObject>());
                Assert.True(timing.freeze_icon.activeSelf);
                float fill = gold.fillAmount;
                play.Run(9.5f);
                Assert.Equal(fill, gold.fillAmount);
                play.Run(1f);
                Assert.False(timing.freeze_icon.activeSelf);
                Assert.True(gold.fillAmount < fill);

                // After a reload, AddHidenResources gives a fresh sandglass item, and using it
                // still freezes the timer.
                CLevelController first = Level;
                CSceneManager.Instance.moveToScene("Level_1");
                play.Until(() => Level != first);
                EndDialog();
                Level.AddHidenResources(Sandglass);
                Level.GetComponentInChildren<game.InventoryObject>().button.onClick.Invoke();
                Assert.True(CLevelTiming.Instance.freeze_icon.activeSelf);
                Play.Clean();
            }
        }

        [Fact]
        public void ProfileBonusesMakeTheChestFasterTheWorkersQuickerAndTheGoldTimeLonger()
        {
            using (var play = new Play("Level_1"))
            {
                CProfileManager.createProfile("Ann");
                // The bonuses are set before the dialog ends; the chest then takes 0.5, the worker
                // walks at 2.2 (to three decimals), and after 305 seconds of play in 0.25 steps
                // the medal is still 3.
                foreach (string bonus in new[] { "bonus23_", "bonus14_", "bonus26_" })
                    CProfileManager.setProperty(bonus, 1);
                EndDialog();
                Assert.Equal(0.5f, Uni("chest").config.getStageByName("default_stage").WorkTime);
                CWorker worker = CUnitController.Instance.getAllWarkersByType(E_PEOPLE_TYPE.E_WORKER).First();
                Assert.Equal(2.2f, Get<float>(worker, "walk_speed"), 3);
                play.Run(305f, 0.25f);
                Assert.Equal(3, CLevelTiming.Instance.medal);
            }
        }

        [Fact]
        public void ThePuzzlePieceIsFoundOnceAndOnlyTheFirstSaysWhereItGoes()
        {
            using (var play = StartLevel(hints: true))
            {
                CUniversalObject piece = Uni("puzzle_piece");
                GameObject panel = Level.transform.Find("new_puzzle_panel").gameObject;
                Play.Click(piece);
                // The click removes the piece at once, opens the panel with text_first, sets
                // puzzle_part1 and puzzle_attention to 1, and the panel hides within 4.1 seconds.
                Assert.Equal(-1, piece.config.current_stage);
                Assert.True(panel.activeSelf);
                Assert.True(panel.transform.Find("text_first").gameObject.activeSelf);
                Assert.Equal(1, CProfileManager.getProperty("puzzle_part1"));
                Assert.Equal(1, CProfileManager.getProperty("puzzle_attention"));
                play.Run(4.1f);
                Assert.False(panel.activeSelf);

                // With puzzle_part1 set, a restarted level holds no PuzzlePart; resetting it to 0
                // and saving brings the piece back, and while puzzle_attention is still set the
                // panel opens without text_first.
                play.Start("Level_1");
                Assert.False(Object.FindObjectsOfType<PuzzlePart>().Any());
                CProfileManager.setProperty("puzzle_part1", 0);
                CProfileManager.saveProfile();
                play.Start("Level_1");
                EndDialog();
                Play.Click(Uni("puzzle_piece"));
                Assert.True(Level.transform.Find("new_puzzle_panel").gameObject.activeSelf);
                Assert.False(Level.transform.Find("new_puzzle_panel/text_first").gameObject.activeSelf);
                Play.Clean();
            }
        }

        [Fact]
        public void CheatKeysAddResourcesChangeTheSpeedAndCompleteTheLevel()
        {
            using (new Play("Level_1"))
            {
                // build_type is set to CHEATS before the dialog ends; Alpha2 brings wood to 55,
                // KeypadPlus sets the time scale to 2, KeypadMinus sets it back to 1, and Return
                // shows level_result.
                Set(Play.Find<GameController>(), "build_type", BUILDS_TYPE.CHEATS);
                EndDialog();
                Press(KeyCode.Alpha2);
                Assert.Equal(55, Level.resource[Wood]);
                Press(KeyCode.KeypadPlus);
                Assert.Equal(2f, Time.timeScale);
                Press(KeyCode.KeypadMinus);
                Assert.Equal(1f, Time.timeScale);
                Press(KeyCode.Return);
                Assert.True(Level.level_result.gameObject.activeSelf);
            }
        }

        [Fact]
        public void AnotherLevelHoldsTheMenuAndTheCheatsToo()
        {
            using (new Play("Level_3"))
            {
                // Level_3 is played without EndDialog, yet Escape still opens the menu and Return
                // completes the level.
                Set(Play.Find<GameController>(), "build_type", BUILDS_TYPE.CHEATS);
                Press(KeyCode.Escape);
                Assert.True(Level.in_game_menu.activeSelf);
                Press(KeyCode.Escape);
                Press(KeyCode.Return);
                Assert.True(Level.level_result.gameObject.activeSelf);
            }
        }

        [Fact]
        public void WithoutTheCheatsBuildTheCheatsAreGone()
        {
            using (StartLevel())
            {
                // Without the cheats build no CLevelCheats exists; Level_1 keeps its 5 wood, so
                // the 55 seen with cheats means Alpha2 adds 50.
                Assert.Empty(Object.FindObjectsOfType<CLevelCheats>());
                Press(KeyCode.Alpha2);
                Press(KeyCode.Return);
                Assert.Equal(5, Level.resource[Wood]);
                Assert.False(Level.level_result.gameObject.activeSelf);
            }
        }
    }
}
