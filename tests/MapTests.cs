/*
 * Drives the map scene in a fresh program run per test and checks what it shows and does for a
 * given saved profile. Open starts the program, stores the build type, writes the profile from
 * alternating key and value arguments, and waits until the requested scene is active. Medals
 * produces those arguments for a run of levels that hold medals. Level, Icon and Child look map
 * objects up by name for the assertions, and each run sits in a using block so its data folder is
 * deleted afterward.
 */
using System.Linq;
using game;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class MapTests
    {
        /// <summary>Starts the program, makes a player whose profile holds the given keys and values, and opens the scene.</summary>
        public static Play Open(string scene, params object[] keys) { return Open(BUILDS_TYPE.STANDART, scene, keys); }

        /// <summary>
        /// The build value goes onto the scene's GameController before the profile exists. Keys
        /// must alternate a string and an int, since each value is cast with (int); the i + 1 &lt;
        /// keys.Length bound skips a trailing key that has no value. For example ("level1_medal",
        /// 3, "level2_medal", -1) makes two setProperty calls, at i = 0 and i = 2.
        /// </summary>
        public static Play Open(BUILDS_TYPE build, string scene, params object[] keys)
        {
            var play = new Play();
            Example.Scenes.Set(Play.Find<GameController>(), "build_type", build);
            CProfileManager.createProfile("player");
            for (int i = 0; i + 1 < keys.Length; i += 2)
                CProfileManager.setProperty((string)keys[i], (int)keys[i + 1]);
            CSceneManager.Instance.moveToScene(scene);
            // Frames run until the active scene carries the requested name, failing after Until's
            // default of 60 seconds of game time. One more frame runs before the tests read the
            // scene.
            play.Until(() => Play.Scene == scene);
            Host.Frame();
            return play;
        }

        /// <summary>
        /// Pairs levelN_medal with 1 + n % 3 for n from 1 to last, so medals cycle 2, 3, 1, 2 and
        /// so on (level 1 gets 2, level 3 gets 1), and every listed level holds a bronze, silver or
        /// gold value. The extra pairs follow unchanged.
        /// </summary>
        static object[] Medals(int last, params object[] more)
        {
            return Enumerable.Range(1, last).SelectMany(n => new object[] { "level" + n + "_medal", 1 + n % 3 }).Concat(more).ToArray();
        }

        static GameObject Level(int n) { return GameObject.Find("map").getChildGameObject("Level_" + n); }

        static string Icon(int n) { return Level(n).GetComponent<Image>().sprite.name; }

        static GameObject Child(string parent, string name) { return GameObject.Find(parent).getChildGameObject(name); }

        /// <summary>
        /// With eight levels holding medals, level 9 open and four parts collected, the counters
        /// read 8/50 and 4/ 20. Level 9 is the last visible standard level, at full scale with the
        /// finger on it. Minigame 101 appears with its aura and tutorial, while 102 and the
        /// collection switch stay hidden, and level9_firsttime is stored.
        /// </summary>
        [Fact]
        public void MapShowsTheProfilesProgress()
        {
            using (var play = Open("MapScene", Medals(8, "level9_medal", -1, "all_anh_parts", 4)))
            {
                play.Run(2f);
                Assert.Equal("8/50", Play.Find<Text>("complete_se").text);
                Assert.Equal("4/ 20", Play.Find<Text>("anh_count").text);
                Assert.Equal(33, GameObject.Find("road_SE").GetComponentsInChildren<Image>().Length);
                Assert.True(Level(9).activeSelf && !Level(10).activeSelf);
                Assert.Equal(Vector3.one, Level(9).transform.localScale);
                Assert.Equal(Level(9).transform.position, GameObject.Find("finger").transform.position);
                Assert.True(Level(101).activeSelf && Child("Level_101", "aura").activeSelf && Child("map", "minigame_tutor").activeSelf);
                Assert.False(Level(102).activeSelf);
                Assert.False(Child("map", "SwitchLevels").activeSelf);
                Assert.Equal(1, CProfileManager.getProperty("level9_firsttime"));
                AudioSource music = Play.Find<CSoundManager>().GetComponents<AudioSource>()[0];
                Assert.True(music.isPlaying && music.clip.name == "map");
                Play.Clean();
            }
        }

        /// <summary>
        /// With an empty profile only level 1 is shown and the counter reads 0/50. Restarting with
        /// Start and reloading the profile shows the map saved level 1 as open (-1) rather than
        /// only showing it.
        /// </summary>
        [Fact]
        public void AFirstVisitOpensLevelOne()
        {
            using (var play = Open("MapScene"))
            {
                Assert.True(Level(1).activeSelf && !Level(2).activeSelf);
                Assert.Equal("0/50", Play.Find<Text>("complete_se").text);
                play.Start();
                CProfileManager.loadProfile("player");
                Assert.Equal(-1, CProfileManager.getProperty("level1_medal"));
            }
        }

        /// <summary>
        /// Hovering a button fills the shared bubble. Level 8 shows the ok mark, and level 13
        /// (open, no medal) shows first-time text and the puzzle mark. Minigame 101 shows horses
        /// and its name but no times, and leaving a button hides the bubble.
        /// </summary>
        [Fact]
        public void TheBubbleShowsALevelsResults()
        {
            using (var play = Open("MapScene", Medals(12, "level13_medal", -1, "level2_complete_count", 3, "level2_last_time", 125, "level2_best_time", 100,
                "level2_last_total", 1200, "level2_best_total", 1500, "puzzle_part8", 1, "level101_best_total", 900, "level101_best_horses", 2)))
            {
                GameObject bubble = Play.Find<Canvas>().gameObject.getChildGameObject("bubble");
                Play.Find<SimpleButton>("Level_2").OnPointerEnter(null);
                // The expected list follows the order of the bubble's Text children. Times are
                // stored in seconds and shown as minutes and two-digit seconds, so 125 reads 2:05
                // and 100 reads 1:40.
                Assert.Equal(new[] { "Level ", "2", "Completed ", "3", " times", "Time: ", "2:05", "Score: ", "1200", "Best time: ", "1:40", "Best score: ", "1500" },
                    bubble.GetComponentsInChildren<Text>().Select(t => t.text));
                Assert.False(bubble.getChildGameObject("puzzle").activeSelf);
                Play.Find<SimpleButton>("Level_8").OnPointerEnter(null);
                Assert.True(bubble.getChildGameObject("ok").activeInHierarchy);
                Play.Find<SimpleButton>("Level_13").OnPointerEnter(null);
                Assert.True(bubble.getChildGameObject("first_time_text").activeSelf && !bubble.getChildGameObject("complete_holder").activeSelf);
                Assert.True(bubble.getChildGameObject("puzzle").activeSelf && !bubble.getChildGameObject("ok").activeSelf);
                Play.Find<SimpleButton>("Level_101").OnPointerEnter(null);
                Assert.Equal("2 / 3", bubble.getChildGameObject("horses_value").GetComponent<Text>().text);
                Assert.Equal("Mini-game: the tournament", bubble.getChildGameObject("mini_game_name").GetComponent<Text>().text);
                Assert.False(bubble.getChildGameObject("last_time_holder").activeSelf);
                Play.Find<SimpleButton>("Level_101").OnPointerExit(null);
                Assert.False(bubble.activeSelf);
                Play.Clean();
            }
        }

        /// <summary>
        /// The first click on a level only selects it, so two clicks are needed to start it.
        /// Current_level_number is set to 2 first so the final check shows that the click itself
        /// set level 1, which opens its cartoon scene.
        /// </summary>
        [Fact]
        public void LevelOneStartsWithItsCartoon()
        {
            using (var play = Open("MapScene", "level1_medal", 3, "level2_medal", -1))
            {
                GameController.Current_level_number = 2;
                Play.Find<Button>("Level_1").onClick.Invoke();
                Play.Find<Button>("Level_1").onClick.Invoke();
                play.Until(() => Play.Scene != "MapScene");
                Assert.Equal("Cartoon1", Play.Scene);
                Assert.Equal(1, GameController.Current_level_number);
                Play.Clean();
            }
        }

        /// <summary>
        /// In the collection build, with all 50 standard levels holding medals, the map shows the
        /// collection tutorial and stores collect_levels_enable. The switch replaces the standard
        /// levels and road_SE with level 51, road_CE and a 0/15 counter.
        /// </summary>
        [Fact]
        public void TheCollectionSwitchShowsTheCollectionLevels()
        {
            using (var play = Open(BUILDS_TYPE.COLLECTION, "MapScene", Medals(50, "level51_medal", -1)))
            {
                Assert.True(Child("map", "collect_levels_tutor").activeSelf);
                Assert.Equal(1, CProfileManager.getProperty("collect_levels_enable"));
                Play.Find<Button>("SwitchButton").onClick.Invoke();
                play.Run(1f);
                Assert.True(Level(51).activeSelf && !Level(52).activeSelf && !Level(1).activeSelf);
                Assert.Equal("0/15", Play.Find<Text>("complete_ce").text);
                Assert.True(GameObject.Find("road_CE") != null && GameObject.Find("road_SE") == null);
                Play.Clean();
            }
            // the first visit of the second collection level draws the road to it
            using (var play = Open(BUILDS_TYPE.COLLECTION, "MapScene", Medals(51, "level52_medal", -1, "collect_levels_enable", 1)))
            {
                Play.Find<Button>("SwitchButton").onClick.Invoke();
                play.Run(2f);
                Assert.Equal(5, GameObject.Find("road_CE").GetComponentsInChildren<Image>().Length);
                Play.Clean();
            }
        }

        // ---- the rules the map rests on ----

        [Theory]
        [InlineData(0, null)]
        [InlineData(-1, "open_1")]
        [InlineData(1, "bronze_1")]
        [InlineData(2, "silver_1")]
        [InlineData(3, "gold_1")]
        public void ALockedLevelIsHiddenAndAMedalShowsItsIcon(int medal, string icon)
        {
            // Level 3 follows two gold levels. Medal 0 keeps it hidden; -1 shows open_1 at width
            // 90; 1, 2 or 3 show bronze_1, silver_1 or gold_1 at width 110. Comparing one tuple
            // reports icon and width together when either differs.
            using (Open("MapScene", "level1_medal", 3, "level2_medal", 3, "level3_medal", medal))
            {
                Assert.Equal(icon != null, Level(3).activeSelf);
                if (icon != null)
                    Assert.Equal((icon, medal == -1 ? 90f : 110f), (Icon(3), ((RectTransform)Level(3).transform).sizeDelta.x));
                Assert.Equal("gold_1", Icon(2));
            }
        }

        /// <summary>
        /// Unlike levels 2 and 3 in the test above, levels 6 and 7 are expected to use the _2 icon
        /// set: gold_2 for a medal of 3 and open_2 for -1.
        /// </summary>
        [Fact]
        public void LevelsAboveTheIconBorderShowTheSecondIcons()
        {
            using (Open("MapScene", Medals(5, "level6_medal", 3, "level7_medal", -1)))
                Assert.Equal(new[] { "gold_2", "open_2" }, new[] { Icon(6), Icon(7) });
        }

        /// <summary>
        /// The first click moves the finger to a level and stays on the map, and the second loads
        /// the level's scene. Level 10, the newest open level, loads on a single click. The cheats
        /// build shows a level 10002 button that loads the bats scene.
        /// </summary>
        [Fact]
        public void TheFirstClickSelectsAndTheSecondPlays()
        {
            using (var play = Open("MapScene", Medals(8, "level9_medal", -1)))
            {
                Play.Find<Button>("Level_4").onClick.Invoke();
                Host.Frame();
                Assert.Equal("MapScene", Play.Scene);
                Assert.Equal(Level(4).transform.position, GameObject.Find("finger").transform.position);
                Play.Find<Button>("Level_4").onClick.Invoke();
                Host.Frame();
                Assert.Equal("Level_4", Play.Scene);
                Assert.Equal(4, GameController.Current_level_number);
            }
            using (var play = Open("MapScene", Medals(9, "level10_medal", -1)))
            {
                Play.Find<Button>("Level_10").onClick.Invoke();
                Host.Frame();
                Assert.Equal("Level_10", Play.Scene);
            }
            using (var play = Open(BUILDS_TYPE.MAP_CHEATS, "MapScene", Medals(9, "level10_medal", -1)))
            {
                Play.Find<Button>("Level_10002").onClick.Invoke();
                Play.Find<Button>("Level_10002").onClick.Invoke();
                Host.Frame();
                Assert.Equal("BatShootingScene", Play.Scene);
                Assert.Equal(10002, GameController.Current_level_number);
            }
        }
    }
}
