/*
 * Drives the bat-shooting mini-game through simulated input. ReadDialog pages through the opening
 * dialog and stores the controller's bats in a shared static array. Shoot indexes that array, so
 * ReadDialog must run first; it leads a moving part of a bat with the mouse, fires, and returns
 * the change in score. The two facts use these helpers to check the points for each part, the
 * bats' fly timer, the end panel and the profile properties written after a loss.
 */
using System.Linq;
using game;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class BatShootingTests
    {
        /// <summary>
        /// Filled by ReadDialog and read by Shoot and the assertions. Because it is static, it
        /// keeps the previous scene's bats until ReadDialog runs again.
        /// </summary>
        static Bat[] bats;

        /// <summary>Reads the intro dialog to its end; returns its first line.</summary>
        static string ReadDialog()
        {
            Host.Frame();
            string first = Play.Find<Text>("text").text;
            // Each click is a press frame followed by a release frame, so the UI sees a complete
            // click. Three such clicks page through the dialog.
            for (int i = 0; i < 3; i++)
            {
                Host.MouseButton(0, true);
                Host.Frame();
                Host.MouseButton(0, false);
                Host.Frame();
            }
            // Read only after the dialog has closed, so the array holds whatever bats the
            // controller lists at that moment.
            bats = Object.FindObjectOfType<BatShootingController>().bats.ToArray();
            return first;
        }

        /// <summary>Aims ahead of a part of a bat, where the shot meets it, shoots, and returns the points scored.</summary>
        static int Shoot(Play play, int bat, string part)
        {
            Transform target = bats[bat].transform.Find(part);
            // Aims only at a part that is active and below 3 on y.
            play.Until(() => target.position.y < 3f && target.gameObject.activeInHierarchy);
            Play.Find<SimpleButton>("shooting_zone").OnPointerEnter(null);
            Vector3 before = target.position;
            Host.Frame();
            Vector3 tip = GameObject.Find("tip").transform.position;
            // Velocity is the one-frame move divided by deltaTime, and the lead time is the
            // distance from the tip over 10. Example: a part that moves 0.05 in a 0.02 s frame has
            // a velocity of 2.5; with the tip 4 away, the lead is 0.4 s, so the aim point is 1
            // unit ahead.
            Vector3 aim = target.position + (target.position - before) / Time.deltaTime * (Vector3.Distance(tip, target.position) / 10f);
            Host.MousePosition(Camera.main.WorldToScreenPoint(aim));
            Host.Frame();
            // The score is read before the click, so the returned difference counts only this
            // shot.
            int score = int.Parse(Play.Find<Text>("score_text").text);
            MiniGameTests.Click("shooting_zone");
            GameObject bullet = Object.FindObjectOfType<BatShootingController>().bullet;
            // An inactive bullet marks the shot as resolved, and the score is read only after
            // that.
            play.Until(() => !bullet.activeSelf);
            return int.Parse(Play.Find<Text>("score_text").text) - score;
        }

        [Fact]
        public void ShotsScoreBatsSpeedUpAndWhenAllBatsEscapeTheDefeatIsSaved()
        {
            using (var play = MiniGameTests.FromMap(10002, "BatShootingScene"))
            {
                Assert.Equal("The bats are back, and there are more bags to guard this time.", ReadDialog());
                Assert.Equal(1f, Time.timeScale);
                // One head shot on bat 1 scores 300 and counts one downed bat. No other shot is
                // fired, so every bat escapes.
                Assert.Equal(300, Shoot(play, 1, "body/head"));
                Assert.Equal(1, bats[1].down_bat_count);

                play.Until(() => Time.time > 13f);
                // Once game time passes 13 s, every bat's max_fly_timer is expected to be 8.5.
                Assert.All(bats, b => Assert.Equal(8.5f, b.max_fly_timer));
                play.Until(() => GameObject.Find("result_panel"));
                Assert.True(bats.All(b => b.isComplete()));
                Assert.Equal("The bats took every bag", Play.Find<Text>("title").text);
                Assert.Equal("Total: 300", Play.Find<Text>("result_score_count").text);
                // The single 300-point shot is the whole run, so the level best and the full-game
                // total both equal 300, with one bat and no bags recorded.
                Assert.Equal(300, CProfileManager.getProperty("level10002_best_total"));
                Assert.Equal(300, CProfileManager.getProperty("full_game_total"));
                Assert.Equal(1, CProfileManager.getProperty("level10002_best_bat"));
                Assert.Equal(0, CProfileManager.getProperty("level10002_best_bag"));
                Assert.Equal(1, CProfileManager.getProperty("level10002_complete_count"));
                Assert.Equal(1, CProfileManager.getProperty("award27_"));
                Play.Clean();
            }
        }

        [Fact]
        public void AWingScores150AHead300ABag500AndABatLeftWhenTheTimeIsUpWins()
        {
            // Loads the scene directly instead of through the map, unlike the first fact.
            using (var play = new Play("BatShootingScene"))
            {
                ReadDialog();
                Assert.Equal(150, Shoot(play, 0, "body/wing_right"));
                Assert.True(GameObject.Find("income_text(Clone)"));
                Assert.Equal(300, Shoot(play, 1, "body/head"));
                Assert.Equal(500, Shoot(play, 2, "body/fly_bag"));
                Assert.Equal(1, bats[2].down_bag_count);

                play.Until(() => GameObject.Find("result_panel"));
                // The result panel appears only once 30 s of game time have passed. Because bat 0
                // was hit on a wing rather than downed, the title is the win text.
                Assert.True(Time.time >= 30f);
                Assert.Equal("Level complete!", Play.Find<Text>("title").text);
                Play.Clean();
            }
        }
    }
}
