/*
 * Checks the in-game menu of the minigame scenes, each entered the way the map enters it. FromMap
 * starts a fresh program, creates a profile, sets the current level and moves to the scene,
 * running frames so the scene is active before any click. The test then pauses, restarts and exits
 * through the menu's buttons, and Play.Clean fails on any logged error.
 */
using game;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class MiniGameTests
    {
        /// <summary>Starts the program with a player's profile and goes to a minigame as the map's button does.</summary>
        public static Play FromMap(int level, string scene)
        {
            var play = new Play();
            Host.Frame();
            CProfileManager.createProfile("Player");
            GameController.Current_level_number = level;
            CSceneManager.Instance.moveToScene(scene, false);
            Host.Frame();
            Host.Frame();
            return play;
        }

        /// <summary>Frames of real time: a paused game's time stands still.</summary>
        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++)
                Host.Frame();
        }

        public static void Click(string button)
        {
            Play.Find<Button>(button).onClick.Invoke();
        }

        [Theory]
        [InlineData("MajongScene", "menu_button")]
        [InlineData("CardGameScene", "menu_button")]
        [InlineData("AncientEgypt_1_5", "menu_button")]
        [InlineData("BatShootingScene", "MenuButton")]
        public void TheMenuPausesRestartsAndLeavesForTheMapAfterAsking(string scene, string menuButton)
        {
            using (var play = FromMap(101, scene))
            {
                Frames(30);
                Click(menuButton);
                var majong = Object.FindObjectOfType<Majong.MajongController>();
                // The mahjong scene shows its pause through its controller's Pause flag; the other
                // scenes are expected to stop time with a zero timeScale.
                Assert.True(majong ? majong.Pause : Time.timeScale == 0f);
                GameObject first = GameObject.Find("in_game_menu_panel").transform.root.gameObject;

                Click("restart_button");
                Host.Frame();
                Assert.Equal(scene, Play.Scene);
                // Unity's overloaded bool conversion is false for a destroyed object, so this
                // shows the restart removed the old scene's root.
                Assert.False(first);
                Assert.Equal(scene == "BatShootingScene" ? 0f : 1f, Time.timeScale); // the bats' dialog stops time again

                Frames(30);
                Click(menuButton);
                Click("exit_button");
                Assert.Equal(TextReplaceController.getTextByKey("MapSceneMessage"), Play.Find<Text>("title").text);
                // Exit only asks first: the scene stays the same until yes is pressed.
                Assert.Equal(scene, Play.Scene);
                Click("yes_button");
                Host.Frame();
                Assert.Equal("MapScene", Play.Scene);
                Play.Clean();
            }
        }
    }
}
