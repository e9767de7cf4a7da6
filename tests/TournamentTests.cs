/*
 * Drives the tournament mini-game end to end by stepping frames, pressing the mouse and the Escape
 * key through Host and Play. It then checks what the screen shows and what the player's profile
 * saves. Enter prepares the profile, sets the level number, loads the level scene and clicks
 * through its opening dialog. Fight plays one run-up and reads the knights' animator states, the
 * last sound and the points text. Finish leaves the final panel for the map. Game state is static
 * and shared, so every test ends with Play.Clean.
 */
using System.Linq;
using game;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class TournamentTests
    {
        // As the map does it: a player's profile, the mini-game's level number, then the scene of its button.
        static Play Enter(int level, Play play = null)
        {
            // Passing an existing Play lets a second level run in the same session, as Enter(103,
            // play) does.
            play = play ?? new Play();
            Host.Frame();
            // The profile is created only when none exists, so entering again keeps the same
            // profile and its saved totals.
            if (!CProfileManager.isExist())
                CProfileManager.createProfile("Player");
            GameController.Current_level_number = level;
            CSceneManager.Instance.moveToScene("Level_" + level, false);
            ThroughTheDialog(play);
            return play;
        }

        static void ThroughTheDialog(Play play)
        {
            // Clicks sent before the scene and its dialog exist would do nothing, so this waits
            // for both.
            play.Until(() => GameObject.Find("Tournament") && Part("Canvas/dialog_panel").activeSelf);
            // Each click advances the dialog, and the loop ends when the panel hides, however many
            // pages it has.
            while (Part("Canvas/dialog_panel").activeSelf)
                Click();
        }

        static void Escape()
        {
            // Key down and key up fall in separate frames, so code that reads the key each frame
            // sees a press and then a release.
            Host.KeyDown(KeyCode.Escape);
            Host.Frame();
            Host.KeyUp(KeyCode.Escape);
            Host.Frame();
        }

        /// <summary>
        /// Every path is relative to the Tournament object, and a missing object or child throws an
        /// exception instead of returning null.
        /// </summary>
        static GameObject Part(string path) { return GameObject.Find("Tournament").transform.Find(path).gameObject; }

        static void Click()
        {
            Host.MouseButton(0, true);
            Host.Frame();
            Host.MouseButton(0, false);
            Host.Frame();
        }

        // One fight: the player clicks while the horse speeds up, then clicks a target, beside them ("") or nothing (null).
        // What the player sees at its end: which knight plays which hit, the last sound and the points.
        static string Fight(Play play, int clicks, string target)
        {
            // Waiting until the hint shows and the hit panel is hidden makes the clicks that
            // follow count as spurring, not as a hit choice.
            play.Until(() => Part("Canvas/Hint/Mouse").activeInHierarchy && !Part("Canvas/HitPanel").activeSelf);
            for (int i = 0; i < clicks; i++)
                Click();
            play.Until(() => Part("Canvas/HitPanel").activeSelf);
            if (target != null)
                Part(("Canvas/HitPanel/" + target).TrimEnd('/')).GetComponent<Button>().onClick.Invoke();
            play.Until(() => Part("Canvas/End").activeSelf);
            string result = "";
            // Right is checked after Left and the last match wins, so if both knights match, the
            // result names Right.
            foreach (string side in new[] { "Left", "Right" })
                foreach (string state in new[] { "fall", "shild", "spear" })
                    if (Part("Rider" + side + "/Knight" + side).GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName(state))
                        result = side + " " + state;
            return result + ", " + GameObject.Find("Tournament").GetComponent<AudioSource>().clip.name + ", " + Part("Canvas/End/Body").GetComponent<Text>().text;
        }

        static void Finish(Play play)
        {
            play.Until(() => Part("Canvas/Final").activeSelf);
            // Five seconds of play pass before the click that leaves the final panel.
            play.Run(5f);
            Click();
            play.Until(() => Play.Scene == "MapScene");
        }

        [Fact]
        public void ThreeFightsThenTheResultIsSavedAndTheMapShows()
        {
            using (Play play = Enter(101))
            {
                // The two won fights give 7500 + 5000 = 12500 points, and the lost second fight
                // gives none.
                Assert.Equal("Right fall, fallen_from_horse, 7500 points", Fight(play, 30, "hit_head"));
                Assert.Equal("Left fall, fallen_from_horse, ", Fight(play, 1, ""));
                Assert.Equal("Right spear, spear_to_armor_hit, 5000 points", Fight(play, 30, "hit_body"));
                play.Until(() => Part("Canvas/Final").activeSelf);
                Assert.Equal("Fights: 2", Part("Canvas/Final/WinCount").GetComponent<Text>().text);
                Assert.Equal("Total: 12500 points", Part("Canvas/Final/TotalPoints").GetComponent<Text>().text);
                Finish(play);
                Assert.Equal(1, GameController.Current_level_number);
                Play.Clean();

                // Restarting and loading the profile again shows that the values were stored, not
                // only held in memory.
                play.Start();
                CProfileManager.loadProfile("Player");
                // The expected values are 12500 for all three totals, 2 won fights as best horses,
                // and 1 completion.
                Assert.Equal(new[] { 12500, 12500, 12500, 2, 1 }, new[] { "Tournament_10", "level101_best_total", "full_game_total",
                    "level101_best_horses", "level101_complete_count" }.Select(CProfileManager.getProperty));
            }
        }

        [Fact]
        public void EachHitGivesItsResultAndOnlyAWinningHitCountsAsAWin()
        {
            using (Play play = Enter(102))
            {
                // no spurring: speed under 6; 10 clicks: between 6 and 9; 30 clicks: over 9
                Assert.Equal("Left shild, spear_to_armor_hit, ", Fight(play, 1, "hit_body"));
                Assert.Equal("Right spear, spear_to_armor_hit, 5000 points", Fight(play, 1, "hit_head"));
                Assert.Equal("Left spear, hit_on_shield, ", Fight(play, 10, "hit_head_behind_shield"));
                Finish(play);
                Enter(103, play);
                Assert.Equal("Right shild, hit_on_shield, 6000 points", Fight(play, 30, "hit_head_behind_shield"));
                Assert.Equal("Left spear, hit_on_shield, ", Fight(play, 1, "hit_shield"));
                Assert.Equal("Left fall, fallen_from_horse, ", Fight(play, 30, null));
                Finish(play);
                // Each level has one winning hit, so best horses is 1 for each level, and the
                // total is 5000 + 6000 = 11000.
                Assert.Equal(new[] { 1, 1, 11000 }, new[] { "level102_best_horses", "level103_best_horses", "full_game_total" }
                    .Select(CProfileManager.getProperty));
                Play.Clean();
            }
        }

        [Fact]
        public void EscapePausesRestartReloadsAndExitAsksBeforeTheMap()
        {
            using (Play play = Enter(101))
            {
                Escape();
                Assert.True(Part("Canvas/in_game_menu_panel").activeSelf);
                Assert.Equal(0f, Time.timeScale);
                GameObject before = GameObject.Find("Tournament");
                Play.Find<Button>("restart_button").onClick.Invoke();
                // This waits until the old Tournament object is destroyed, so the next dialog it
                // finds belongs to the reloaded scene.
                play.Until(() => !before);
                ThroughTheDialog(play);
                Assert.Equal(101, GameController.Current_level_number);

                Escape();
                Play.Find<Button>("exit_button").onClick.Invoke();
                Assert.Equal(TextReplaceController.getTextByKey("MapSceneMessage"), Play.Find<Text>("title").text);
                // Until yes is pressed, the player stays in the level.
                Assert.Equal("Level_101", Play.Scene);
                Play.Find<Button>("yes_button").onClick.Invoke();
                play.Until(() => Play.Scene == "MapScene");
                Play.Clean();
            }
        }
    }
}
