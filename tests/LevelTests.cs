/*
 * Tests Level_1 by running the scene through Play and Host, clicking objects, letting game time
 * pass with Run or Until, then checking stock, workers, stages, the bubble, timing and the saved
 * profile. StartLevel is the usual entry: it opens the scene, clicks through the dialog and runs
 * half a second. Tests that set the difficulty, the level number or a profile build Play
 * themselves and call EndDialog afterwards, because those settings must be in place before the
 * level starts. Level, CProfileManager, GameController and the singleton instances are static, so
 * every test reads them through these shared objects and not through the Play it holds.
 */
using System.Linq;
using game;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Example.Scenes;
namespace Tests
{
    // Level_1: the castle, a tree (wood in a bag, then it grows again), a field (food at once, then a timed cooldown), stones that block
    // the short road to the gold mine and the only road to the chest, a bridge built step by step, a well without workers.
    // The level opens with a dialog that pauses it until the player clicks through.
    public class LevelTests : InLevel
    {

        /// <summary>
        /// Returns the Play so the caller can dispose it with using. The half second after the
        /// dialog closes lets the level update before any assert runs.
        /// </summary>
        static Play StartLevel()
        {
            var play = new Play("Level_1");
            EndDialog();
            play.Run(0.5f);
            return play;
        }

        /// <summary>The player clicks on the screen, not on an object.</summary>
        internal static void ClickScreen()
        {
            // Press and release happen on separate frames, so one frame sees the button held and
            // the next sees it let go, the same as a real click.
            Host.MouseButton(0, true);
            Host.Frame();
            Host.MouseButton(0, false);
            Host.Frame();
        }

        /// <summary>The level starts and the player clicks through its opening dialog.</summary>
        internal static void EndDialog()
        {
            // Do-while clicks once before the first check and keeps clicking, one click per pass,
            // while dialog_panel stays active.
            do
                ClickScreen();
            while (Level.GetComponent<CDialog>().dialog_panel.activeSelf);
        }

        [Fact]
        public void TheLevelStartsWithItsStockWorkersAndObjectives()
        {
            using (StartLevel())
            {
                // Starting figures: 10 food, 5 wood, a worker count of 2 in stock and 2 worker
                // units on the map.
                Assert.Equal(10, Stock(Food));
                Assert.Equal(5, Stock(Wood));
                Assert.Equal(2, Stock(Art("worker")));
                Assert.Equal(2, CUnitController.Instance.getAllWarkersByType(E_PEOPLE_TYPE.E_WORKER).Count);
                // The stones' waypoint starts out marked as a danger, so the road through it is
                // closed until the stones are cleared.
                Assert.True(CWaypoins.Instance.getPoint(Uni("stones").place_pos).isDanger());
                // Split(' ').Last() takes the last word of each task text, so "0/1" twice means
                // two objectives, each with nothing done yet.
                Assert.Equal(new[] { "0/1", "0/1" }, Level.objectivesController.task_texts.Select(t => t.text.Split(' ').Last()));
                Play.Clean();
            }
        }

        [Fact]
        public void HoverShowsWhatAnObjectNeedsAndGivesAndLeavingHidesIt()
        {
            using (var play = StartLevel())
            {
                // Hovering the gold mine should fill the bubble with its title, the two amounts it
                // needs and its income, and show a hit circle around it.
                CUniversalObject mine = Uni("gold_mine");
                Play.Hover(mine);
                play.Run(0.5f);
                CBubble bubble = Level.Bubble;
                Assert.Equal(TextReplaceController.getTextByKey("gold_mine_title"), bubble.Title.text);
                // The bubble is shown or hidden by moving it along z: -25 while shown, -100 once
                // the pointer leaves.
                Assert.Equal(-25f, bubble.bubble.transform.position.z);
                // Skip(1).Take(2) passes over the row's first Text and reads the next two as the
                // needed amounts.
                Text[] need = bubble.NeedRow.GetComponentsInChildren<Text>().Skip(1).Take(2).ToArray();
                Assert.Equal(new[] { "10", "5" }, need.Select(t => t.text));
                // Only the first amount is red. At the starting stock the mine is not affordable,
                // as the test with too little stock shows.
                Assert.Equal(Color.red, need[0].color);
                Assert.NotEqual(Color.red, need[1].color);
                Assert.Equal("20", bubble.IncomeRow.GetComponentsInChildren<Text>().Skip(1).First().text);
                GameObject circle = Level.hit_circle.circle;
                Assert.True(circle.activeSelf);
                Assert.True(circle.transform.Find("red").GetComponent<SpriteRenderer>().enabled);
                // SendMessage calls the mine's OnMouseExit handler directly, in the same way as
                // the pointer leaving the object.
                mine.SendMessage("OnMouseExit");
                Assert.Equal(-100f, bubble.bubble.transform.position.z);
                Assert.False(circle.activeSelf);
            }
        }

        [Fact]
        public void AnOrderIsPaidOnceWorkedAndItsIncomeComesAtOnceOrInABag()
        {
            using (var play = StartLevel())
            {
                // The field pays its income as soon as its work is done. The tree's wood only
                // counts once the worker has carried it home.
                CUniversalObject field = Uni("field"), tree = Uni("tree");
                Play.Click(field);
                // Clicking pays the price at once, so the 5 wood drops to 0 before any worker
                // moves.
                Assert.Equal(0, Stock(Wood));
                play.Until(() => field.config.current_stage == 2);
                // At stage 2 the field's food arrives straight away: 10 + 10 = 20.
                Assert.Equal(20, Stock(Food));
                Assert.Equal(0, Stock(Wood));

                Play.Click(tree);
                CWorker worker = null;
                // worker ?? keeps the first worker found. If Worker(tree) later returns null, the
                // reference still points at the one carrying the bag.
                play.Until(() => (worker = worker ?? Worker(tree)) != null);
                play.Until(() => tree.config.current_stage == 2);
                // The tree has reached stage 2, but its wood is still in the bag, so stock stays 0
                // until the worker arrives home. Then it shows 10.
                Assert.Equal(0, Stock(Wood));
                play.Until(() => worker.isArrived);
                Assert.Equal(10, Stock(Wood));
                Play.Clean();
            }
        }

        [Fact]
        public void WithoutEnoughStockNothingIsPaidAndTheBubbleSaysSo()
        {
            using (var play = StartLevel())
            {
                // The mine costs more than the starting stock. The click should pay nothing, send
                // no worker and put the Not_enough text into the bubble's need row.
                Play.Click(Uni("gold_mine"));
                play.Run(1f);
                Assert.Equal(5, Stock(Wood));
                Assert.Null(Worker(Uni("gold_mine")));
                Assert.Equal(TextReplaceController.getTextByKey("Not_enough"), Level.Bubble.NeedRow.transform.Find("need_text").GetComponent<Text>().text);
            }
        }

        [Fact]
        public void TimedStagesRunByThemselvesAndAStageWithoutWorkersIsDoneAtOnce()
        {
            using (var play = StartLevel())
            {
                CUniversalObject field = Uni("field"), well = Uni("well");
                Play.Click(field);
                // The field reaches stage 2 and then waits out a cooldown. It is still at 2 after
                // 4 more seconds and has moved to 3 after another 1.5, so the wait ends between
                // those two points.
                play.Until(() => field.config.current_stage == 2);
                play.Run(4f);
                Assert.Equal(2, field.config.current_stage);
                play.Run(1.5f);
                Assert.Equal(3, field.config.current_stage);

                Play.Click(well);
                // The well needs no workers. Its stage is already -1 and its 5 mana is added in
                // the same call as the click, with no Run in between.
                Assert.Equal(-1, well.config.current_stage);
                Assert.Equal(5, Stock(Mana));
            }
        }

        [Fact]
        public void ATimedStageStandsStillOnceTheLevelIsOver()
        {
            using (var play = StartLevel())
            {
                CUniversalObject field = Uni("field");
                Play.Click(field);
                play.Until(() => field.config.current_stage == 2);
                // Once the level is marked complete, 12 seconds (well past the 4 to 5.5 second
                // cooldown above) leave the field at stage 2.
                Level.setLevelComplete();
                play.Run(12f);
                Assert.Equal(2, field.config.current_stage);
            }
        }

        [Fact]
        public void AStepByStepStagePaysAUnitAtATimeWhileItsWorkersWork()
        {
            using (var play = StartLevel())
            {
                CUniversalObject bridge = Uni("bridge");
                // 5 + 10 = 15 wood. Two clicks send both workers to the bridge, and its price is
                // taken a unit at a time only while they work there.
                Level.AddResource(Res(Wood, 10));
                Play.Click(bridge);
                Play.Click(bridge);
                play.Until(() => bridge.getArrivedWorkersCount() == 2);
                int before = Stock(Wood);
                play.Run(0.7f);
                // Within 0.7 seconds of work, between 2 and 6 units are taken, which shows the
                // price is paid in steps and not all at once.
                Assert.InRange(before - Stock(Wood), 2, 6);
                play.Until(() => bridge.config.current_stage == -1);
                // The bridge ends having taken exactly 10, leaving 15 - 10 = 5, and its
                // current_count reads 10.
                Assert.Equal(5, Stock(Wood));
                Assert.Equal(10, (int)bridge.GetComponent<NeedStepByStep>().current_count);
            }
        }

        [Fact]
        public void ARightClickSendsTheWorkerHomeAndRefundsOnlyAnUnstartedPrice()
        {
            using (var play = StartLevel())
            {
                CUniversalObject field = Uni("field");
                Play.Click(field);
                CWorker worker = null;
                // Right-clicking before the worker starts work should refund the whole price (wood
                // back to 5) and clear the worker's target.
                play.Until(() => (worker = Worker(field)) != null);
                Play.RightClick(field);
                Assert.Equal(5, Stock(Wood));
                Assert.Null(worker.getTarget());
                // The test waits until the worker is back before sending it out again.
                play.Until(() => worker.isArrived);

                Play.Click(field);
                // Once more than half a second of work is done, a right-click refunds nothing
                // (wood stays 0), and the field stays at stage 1.
                play.Until(() => field.current_work_time > 0.5f);
                Play.RightClick(field);
                Assert.Equal(0, Stock(Wood));
                Assert.Equal(1, field.config.current_stage);
            }
        }

        [Fact]
        public void ADangerBlocksItsWaypointAndWorkersGoRoundIt()
        {
            using (var play = StartLevel())
            {
                CUniversalObject chest = Uni("chest"), mine = Uni("gold_mine"), stones = Uni("stones");
                // While the stones block it, the chest has no road. Clicking it shows road_blocked
                // as the bubble title and sends no worker.
                Play.Click(chest);
                Assert.Equal(TextReplaceController.getTextByKey("road_blocked"), Level.Bubble.Title.text);
                Assert.Null(Worker(chest));

                // 15 wood covers the mine. Its short road runs through the stones, so the worker
                // should take the long road instead.
                Level.AddResource(Res(Wood, 10));
                Play.Click(mine);
                CWorker worker = null;
                play.Until(() => (worker = Worker(mine)) != null);
                bool roundTheField = false;
                play.Until(() =>
                {
                    // |= keeps the flag set once the worker has come within 0.5 of (6, 3) at any
                    // step before work on the mine begins.
                    roundTheField |= Vector2.Distance(worker.transform.position, new Vector2(6f, 3f)) < 0.5f;
                    return mine.current_work_time > 0f;
                });
                Assert.True(roundTheField);

                Play.Click(stones);
                play.Until(() => stones.config.current_stage == -1);
                // Clearing the stones removes the danger from their waypoint, and only then does a
                // click on the chest send a worker that finishes it.
                Assert.False(CWaypoins.Instance.getPoint(stones.place_pos).isDanger());
                Play.Click(chest);
                play.Until(() => chest.config.current_stage == -1);
            }
        }

        [Theory]
        [InlineData(DIFFICULTY_NAMES.NORMAL, 300f)]
        [InlineData(DIFFICULTY_NAMES.HARD, 330f)]
        public void TheBarsRunDownFromTheGoldTimeAndTheMedalFallsWithEach(DIFFICULTY_NAMES difficulty, float gold)
        {
            using (var play = new Play("Level_1"))
            {
                // The difficulty is set before the dialog ends so the level starts its timing for
                // that difficulty.
                CProfileManager.Difficulty = difficulty;
                EndDialog();
                CLevelTiming timing = CLevelTiming.Instance;
                play.Run(gold - 1f, 0.25f);
                // Just before the gold time the medal is still 3. Two seconds later it falls to 2
                // and the gold image is hidden.
                Assert.Equal(3, timing.medal);
                play.Run(2f, 0.25f);
                Assert.Equal(2, timing.medal);
                Assert.False(timing.gold_image.activeSelf);
                // The next medal falls after 80/300 of the gold time: 80 s on normal and 330 × 80
                // / 300 = 88 s on hard. Normal is checked at 299 + 2 + 80 = 381 s.
                play.Run(gold * 80f / 300f, 0.25f);
                Assert.Equal(1, timing.medal);
            }
        }

        [Fact]
        public void OnEasyTheBarsDoNotRunDown()
        {
            using (var play = new Play("Level_1"))
            {
                CProfileManager.Difficulty = DIFFICULTY_NAMES.EASY;
                EndDialog();
                // Easy is checked at 400 s, later than the point where the normal bars would
                // already have dropped to medal 1, and the medal is still 3.
                play.Run(400f, 0.5f);
                Assert.Equal(3, CLevelTiming.Instance.medal);
            }
        }

        [Fact]
        public void MeetingEveryObjectiveCompletesTheLevelOnceAndSavesItsResult()
        {
            using (var play = new Play("Level_1"))
            {
                // A profile and level number 1 make the result go into the level1_ properties.
                CProfileManager.createProfile("Ann");
                GameController.Current_level_number = 1;
                EndDialog();
                play.Run(0.5f);
                // The added 30 wood and 10 food cover both the mine and the bridge, which meet the
                // two objectives.
                Level.AddResource(Res(Wood, 30, Food, 10));
                Play.Click(Uni("gold_mine"));
                Play.Click(Uni("bridge"));
                play.Until(() => Level.level_result.gameObject.activeSelf);
                Assert.Equal(3, CProfileManager.getProperty("level1_medal"));
                // level2_medal stays -1, since only the level just played is written.
                Assert.Equal(-1, CProfileManager.getProperty("level2_medal"));
                Assert.Equal(1, CProfileManager.getProperty("level1_complete_count"));
                Assert.True(CProfileManager.getProperty("level1_best_total") >= 10000);
                // A second completion call must not count again: complete_count stays 1.
                Level.setLevelComplete();
                Assert.Equal(1, CProfileManager.getProperty("level1_complete_count"));

                // Restarting and loading the profile back shows that the medal was saved, not only
                // held in memory.
                play.Start();
                CProfileManager.loadProfile("Ann");
                Assert.Equal(3, CProfileManager.getProperty("level1_medal"));
            }
        }

        [Fact]
        public void ContinueLeavesTheResultForTheMap()
        {
            using (var play = StartLevel())
            {
                // With a level number set and the result panel shown, Continue should move from
                // Level_1 to MapScene.
                GameController.Current_level_number = 2;
                Level.setLevelComplete();
                Level.level_result.transform.Find("continue_button").GetComponent<Button>().onClick.Invoke();
                play.Until(() => Play.Scene != "Level_1");
                Assert.Equal("MapScene", Play.Scene);
            }
        }

        [Fact]
        public void AResultPastTheThresholdOffersABonusThatTheNextLevelApplies()
        {
            using (var play = new Play("Level_1"))
            {
                CProfileManager.createProfile("Ann");
                // A full_game_total of 45000 on level 2 is enough for Continue to lead to
                // BonusScene instead of the map.
                CProfileManager.setProperty("full_game_total", 45000);
                GameController.Current_level_number = 2;
                // Completes the level, presses Continue, waits until the scene changes and returns
                // the new scene's name. Both runs use it.
                System.Func<string> finish = () =>
                {
                    Level.setLevelComplete();
                    Level.level_result.transform.Find("continue_button").GetComponent<Button>().onClick.Invoke();
                    play.Until(() => Play.Scene != "Level_1");
                    return Play.Scene;
                };
                EndDialog();
                Assert.Equal("BonusScene", finish());
                // One frame passes in the new scene before its button is looked up.
                Host.Frame();
                Play.Find<Button>("bonus14_button").onClick.Invoke();
                play.Until(() => Play.Scene == "MapScene");
                // Picking bonus14 sets bonus14_ to 1 and current_point_level to 1, then returns to
                // the map.
                Assert.Equal((1, 1), (CProfileManager.getProperty("bonus14_"), CProfileManager.getProperty("current_point_level")));

                CSceneManager.Instance.moveToScene("Level_1");
                play.Until(() => Play.Scene == "Level_1");
                EndDialog();
                // In the next level the bonus shows as a worker walk_speed of 2.2, compared to 3
                // decimal places.
                Assert.Equal(2.2f, Get<float>(CUnitController.Instance.getAllWarkersByType(E_PEOPLE_TYPE.E_WORKER).First(), "walk_speed"), 3);
                // Finishing again goes to MapScene, so the bonus is not offered a second time.
                Assert.Equal("MapScene", finish());
                Play.Clean();
            }
        }
    }
}
