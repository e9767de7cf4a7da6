/*
 * Plays the Egypt race mini-game, entered from the map. The car moves to the lane under the held
 * mouse, and Chase re-aims the mouse each frame at the nearest wanted item still ahead along
 * Scenes.RaceAlong. One fact plays a full round and checks the result texts and profile
 * properties. The others replace the controller's Pattern with a fixed list so that chosen items
 * spawn, then check stones, shields, the hourglass and the ankh.
 */
using System.Collections.Generic;
using System.Linq;
using CarGame;
using Example;
using game;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class CarGameTests
    {
        /// <summary>Holds the mouse on the lane of the nearest item of these kinds that has not reached the dragon yet.</summary>
        static void Chase(params string[] kinds)
        {
            // The dot product with RaceAlong gives how far along the track an item lies from
            // RaceCentre. Items above -0.5 are kept and the smallest wins, so projections of -0.8,
            // 0.3 and 2 pick the 0.3 item.
            Border next = Object.FindObjectsOfType<Border>()
                .Where(b => !b.isHit && kinds.Any(k => b.name.StartsWith(k)) && Vector2.Dot(b.transform.position - (Vector3)Scenes.RaceCentre, Scenes.RaceAlong) > -0.5f)
                .OrderBy(b => Vector2.Dot(b.transform.position - (Vector3)Scenes.RaceCentre, Scenes.RaceAlong)).FirstOrDefault();
            // When nothing matches, the mouse stays where it was but is still held down.
            if (next != null)
                Host.MousePosition(Camera.main.WorldToScreenPoint(next.transform.position));
            Host.MouseButton(0, true);
        }

        static string Text(string name)
        {
            return Play.Find<Text>(name).text;
        }

        [Fact]
        public void TheDragonCatchesScarabsUntilTheTimeIsUpAndTheResultIsSaved()
        {
            using (var play = MiniGameTests.FromMap(105, "AncientEgypt_1_5"))
            {
                Transform car = GameObject.Find("car").transform;
                // The right lane is the centre shifted against RaceAcross by one lane gap. The
                // mouse is held 5 units ahead on it, and after 1 s the car must sit within 0.01 of
                // it.
                Vector2 right = Scenes.RaceCentre - Scenes.RaceAcross * Scenes.RaceLaneGap;
                Host.MousePosition(Camera.main.WorldToScreenPoint(right + Scenes.RaceAlong * 5f));
                Host.MouseButton(0, true);
                play.Run(1f);
                Assert.True(Vector2.Distance(car.position, right) < 0.01f);

                play.Until(() => GameObject.Find("Borders").transform.childCount > 0);
                Assert.Equal("scarab(Clone)", GameObject.Find("Borders").transform.GetChild(0).name);
                GameObject result = Object.FindObjectOfType<CarGameController>().level_result_panel;
                // Hit borders are collected every frame, so hits stay counted even if those
                // objects later go away.
                var touched = new HashSet<Border>();
                play.Until(() =>
                {
                    Chase("scarab");
                    touched.UnionWith(Object.FindObjectsOfType<Border>().Where(b => b.isHit));
                    return result.activeSelf;
                });

                // Total is 500 per scarab plus 750 per ankh hit; 6 scarabs and 1 ankh give 3750.
                int scarabs = int.Parse(Text("score_text")), total = scarabs * 500 + 750 * touched.Count(b => b.name.StartsWith("ankh"));
                Assert.True(scarabs >= 5);
                Assert.Equal("Scarabs: " + scarabs, Text("bugs_text"));
                Assert.Equal("Total: " + total, Text("total_text"));
                Assert.Equal(1, CProfileManager.getProperty("level105_complete_count"));
                Assert.Equal(scarabs, CProfileManager.getProperty("level105_scarab"));
                Assert.Equal(total, CProfileManager.getProperty("level105_best_total"));
                Assert.Equal(total, CProfileManager.getProperty("full_game_total"));
                Assert.Equal(scarabs, CProfileManager.getProperty("award27_"));
                Play.Clean();
            }
        }

        [Fact]
        public void AStoneCostsAScarabUnlessTheDragonIsShielded()
        {
            using (var play = MiniGameTests.FromMap(105, "AncientEgypt_1_5"))
            {
                Object.FindObjectOfType<CarGameController>().Pattern = new List<int> { 1, 1, 2, 4, 2 };
                var scores = new List<string>();
                var stones = new HashSet<Border>();
                play.Until(() =>
                {
                    Chase("scarab", "stone", "shield");
                    // Adds a score text only when it differs from the last one, so the list keeps
                    // the sequence of changes.
                    if (scores.Count == 0 || scores.Last() != Text("score_text"))
                        scores.Add(Text("score_text"));
                    stones.UnionWith(Object.FindObjectsOfType<Border>().Where(b => b.isHit && b.name.StartsWith("stone")));
                    return stones.Count == 2;
                });
                // Two scarabs, then one drop. One stone costs a scarab, while the other, hit under
                // the shield, costs none; the shield and damage dust are still active.
                Assert.Equal(new[] { "0", "1", "2", "1" }, scores);
                Assert.True(GameObject.Find("shield"));
                Assert.True(Object.FindObjectOfType<game.CarController>().damage_dust.isPlaying);
                Play.Clean();
            }
        }

        [Fact]
        public void ASecondShieldKeepsTheDragonShieldedForItsWholeTime()
        {
            using (var play = MiniGameTests.FromMap(105, "AncientEgypt_1_5"))
            {
                Object.FindObjectOfType<CarGameController>().Pattern = new List<int> { 4, 0, 0, 0, 4 }.Concat(Enumerable.Repeat(0, 40)).ToList();
                var shields = new HashSet<Border>();
                var taken = new List<float>();
                play.Until(() =>
                {
                    Chase("shield");
                    // shields.Add inside the filter lets each hit shield record its time only
                    // once.
                    foreach (Border b in Object.FindObjectsOfType<Border>().Where(b => b.isHit && shields.Add(b)))
                        taken.Add(Time.time);
                    return taken.Count == 2;
                });
                GameObject shield = Object.FindObjectOfType<game.CarController>().shield_obj;
                // Checks 10.5 s after each pickup. With pickups at 4 s and 7 s, the shield is on
                // at 14.5 s and off at 17.5 s.
                play.Run(taken[0] + 10.5f - Time.time);
                Assert.True(shield.activeSelf);
                play.Run(taken[1] + 10.5f - Time.time);
                Assert.False(shield.activeSelf);
                Play.Clean();
            }
        }

        [Fact]
        public void AnHourglassFreezesTheTimerAndAnAnkhClearsTheStones()
        {
            using (var play = MiniGameTests.FromMap(105, "AncientEgypt_1_5"))
            {
                Object.FindObjectOfType<CarGameController>().Pattern = new List<int> { 3, 25 }.Concat(Enumerable.Repeat(0, 40)).ToList();
                Border stone = null;
                string frozenAt = null;
                play.Until(() =>
                {
                    Chase("hourglass", "ankh");
                    // Keeps the first stone seen, and records the timer text the first time the
                    // pause image shows.
                    stone = stone ?? Object.FindObjectsOfType<Border>().FirstOrDefault(b => b.name.StartsWith("stone"));
                    if (frozenAt == null && Play.Find<Image>("pause_image").enabled)
                        frozenAt = Text("timer_text");
                    return Object.FindObjectsOfType<Border>().Any(b => b.isHit && b.name.StartsWith("ankh"));
                });
                // When an ankh has been hit, that stone is deactivated and the timer still shows
                // the frozen text.
                Assert.True(stone && !stone.gameObject.activeSelf);
                Assert.Equal(frozenAt, Text("timer_text"));

                GameObject result = Object.FindObjectOfType<CarGameController>().level_result_panel;
                play.Until(() => result.activeSelf);
                // No scarab is counted and one ankh was hit, so the total is 750.
                Assert.Equal("Total: 750", Text("total_text"));
                Play.Clean();
            }
        }
    }
}
