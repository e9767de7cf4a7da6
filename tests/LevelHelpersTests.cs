/*
 * Plays whole level scenes through a Play object and checks level-specific behaviour by watching
 * stages, stock, workers and UI objects after clicks and elapsed play time. Each test opens a
 * scene in a using block and runs half a second before any lookup. It then alternates actions
 * (button onClick invocations, Play.Click on objects, stock changes) with waits on conditions
 * before asserting. Objects are found with the InLevel lookups or with Named, and every test
 * except the amulet one calls Play.Clean at its end.
 */
using System.Linq;
using game;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Example.Scenes;
namespace Tests
{
    // The helpers particular levels use: the bonfire of Level_6; the ent, wildfire, cannon trap, deer, witch's brew,
    // amulet piece and exclamations of Level_9.
    public class LevelHelpersTests : InLevel
    {
        /// <summary>
        /// Unlike Uni, which asks the controller through getUniObject, Named scans objects_list for
        /// the first entry whose GameObject name equals goName; List.Find yields null when none
        /// matches, and the callers use the result directly.
        /// </summary>
        static CUniversalObject Named(string goName) { return Level.objects_list.Find(o => o.name == goName); }

        [Fact]
        public void TheBonfireBurnsTheEnemiesInItsRadarWhilePaidButNotAnImmuneOneAndGoesOutWhenTheWoodDoes()
        {
            using (var play = new Play("Level_6"))
            {
                play.Run(0.5f);
                CUniversalObject bonfire = Uni("bonfire");
                // The fire button is pressed through its onClick rather than by pointer input, and
                // the wait that follows lasts until the bonfire has a first worker.
                bonfire.transform.Find("canvas/fire_button").GetComponent<Button>().onClick.Invoke();
                play.Until(() => bonfire.getFirstWorker());
                CEnemy skeleton = null, ghost = null;
                // Both enemies are captured inside the condition; because of the && short-circuit,
                // the ghost clone is only looked up once the skeleton clone is visible.
                play.Until(() => (skeleton = Play.Find<CEnemy>("skeleton(Clone)")).isVisible() && (ghost = Play.Find<CEnemy>("ghost(Clone)")).isVisible());
                // The skeleton must die, while the ghost, once its position lies inside the
                // bonfire's radar collider, must still be alive a second later; that is the immune
                // case.
                play.Until(() => !skeleton.isAlive(), 10f);
                play.Until(() => bonfire.GetComponent<Bonfire>().radar.OverlapPoint(ghost.transform.position), 10f);
                play.Run(1f);
                Assert.True(ghost.isAlive());

                // Wood is read before two seconds of burning, and the drop must be 1 to 3 units;
                // for example, 20 before and 18 after passes.
                int wood = Level.resource[Wood];
                play.Run(2f);
                Assert.InRange(wood - Level.resource[Wood], 1, 3);
                // Spending the entire current wood stock empties it, so the bonfire has to lose
                // its worker within the wait and settle at stage 2.
                Level.EnoughAndConsiderPrice(Res(Wood, Level.resource[Wood]));
                play.Until(() => !bonfire.getFirstWorker(), 3f);
                Assert.Equal(2, bonfire.config.current_stage);
                Play.Clean();
            }
        }

        [Fact]
        public void ExclamationsShowWhileTheStockPaysOrWhileTheRoadIsOpen()
        {
            using (var play = new Play("Level_9"))
            {
                play.Run(0.5f);
                // restore is the exclamation under west_ground and road is the road_open marker on
                // anh_part; at the start the first is shown and the second hidden.
                GameObject restore = Named("west_ground").transform.Find("exclamation").gameObject, road = Uni("anh_part").transform.Find("road_open").gameObject;
                Assert.True(restore.activeSelf);
                Assert.False(road.activeSelf);
                // Taking 28 wood hides the restore exclamation, and adding 10 back shows it again,
                // so its visibility follows whether the stock can pay.
                Level.EnoughAndConsiderPrice(Res(Wood, 28));
                play.Run(0.1f);
                Assert.False(restore.activeSelf);
                Level.AddResource(Res(Wood, 10));
                play.Run(0.1f);
                Assert.True(restore.activeSelf);

                // Once the rocks reach stage -1, the road marker on anh_part must become active.
                Play.Click(Uni("rocks"));
                play.Until(() => Uni("rocks").config.current_stage == -1);
                play.Until(() => road.activeSelf, 2f);
                Play.Clean();
            }
        }

        [Fact]
        public void TheEntScaresTheWorkersSentToItsTreeButNotToATreeBeyondItsReach()
        {
            using (var play = new Play("Level_9"))
            {
                play.Run(0.5f);
                CUniversalObject guarded = Named("guarded_tree"), free = Named("free_tree");
                Animator ent = Uni("ent").transform.Find("main_image").GetComponent<Animator>();
                Play.Click(guarded);
                CWorker worker = null;
                // The worker sent to the guarded tree must turn scared and drop its target, and a
                // moment later the ent's animator must be in its active state.
                play.Until(() => (worker = Worker(guarded)) != null);
                play.Until(() => worker.isWorkerScary());
                Assert.Null(worker.getTarget());
                play.Run(0.1f);
                Assert.True(ent.GetCurrentAnimatorStateInfo(0).IsName("active"));
                // The free tree still reaches stage 2 while the guarded tree stays at stage 1, so
                // the ent only blocks work within its reach.
                Play.Click(free);
                play.Until(() => free.config.current_stage == 2);
                Assert.Equal(1, guarded.config.current_stage);
                Play.Clean();
            }
        }

        [Fact]
        public void TheWildfireScaresPassersByEmptiesTheMillBesideItAndBurnsOutOnItsTimer()
        {
            using (var play = new Play("Level_9"))
            {
                play.Run(0.5f);
                YankeeBuilding mill = Uni("mill").GetComponent<YankeeBuilding>();
                Button work = mill.transform.Find("canvas/mill_button").GetComponent<Button>();
                work.onClick.Invoke();
                CWorker worker = null;
                // A worker heading for mill_work is scared by the wildfire, and the mill_work
                // marker state reads 0.
                play.Until(() => (worker = Worker(Uni("mill_work"))) != null);
                play.Until(() => worker.isWorkerScary());
                Assert.Equal(0, Uni("mill_work").getVMarkerState());

                // The wildfire has to reach stage -1 on its own; afterwards its FireAgressive
                // component is off, the worker calms down, and a second press fills workplace 0.
                play.Until(() => Uni("wildfire").config.current_stage == -1, 35f);
                play.Run(0.1f);
                Assert.False(Uni("wildfire").GetComponent<FireAgressive>().enabled);
                play.Until(() => !worker.isWorkerScary());
                work.onClick.Invoke();
                play.Until(() => mill.workplaces[0].worker != null);
                Play.Clean();
            }
        }

        [Fact]
        public void TheCannonTurnsItsAimToAndFroConfusesWorkersThereAndStopsOnceDisarmed()
        {
            using (var play = new Play("Level_9"))
            {
                play.Run(0.5f);
                CUniversalObject cannon = Uni("cannon");
                Tower tower = cannon.GetComponent<Tower>();
                CannonRotate rotate = cannon.GetComponent<CannonRotate>();
                // Aim gives the index in positions whose radar is the tower's current radar, or -1
                // if none matches.
                int Aim() => rotate.positions.FindIndex(p => p.radar == tower.radar);
                Assert.Equal(0, Aim());

                // A worker sent to the chest gets a soft contusion, after which the cannon turns
                // to position 1, shows only that zone image and uses the cannon_head_1 sprite.
                Play.Click(Uni("chest"));
                CWorker worker = null;
                play.Until(() => (worker = Worker(Uni("chest"))) != null);
                play.Until(() => worker.soft_contusion, 5f);
                play.Until(() => Aim() == 1, 10f);
                Assert.True(rotate.positions[1].zone_image.activeSelf);
                Assert.False(rotate.positions[0].zone_image.activeSelf);
                Assert.Equal(Art("cannon_head_1"), rotate.head.sprite);
                // With 8-second steps the aim goes 1, 2, 1, so it swings back and forth rather
                // than wrapping to 0.
                play.Run(8f);
                Assert.Equal(2, Aim());
                play.Run(8f);
                Assert.Equal(1, Aim());

                // Two clicks start the disarming; once NeedStepByStep's ratio reaches 0.5,
                // rotate_timer must read 12.
                Play.Click(cannon);
                Play.Click(cannon);
                play.Until(() => cannon.GetComponent<NeedStepByStep>().getRatio() >= 0.5f, 30f);
                play.Run(0.1f);
                Assert.Equal(12f, rotate.rotate_timer);
                // After the cannon reaches stage -1 the tower is disabled, and the aim holds for
                // 13 seconds, which is longer than the 12-second rotate timer.
                play.Until(() => cannon.config.current_stage == -1, 30f);
                play.Run(0.1f);
                Assert.False(tower.isEnabled());
                int aim = Aim();
                play.Run(13f);
                Assert.Equal(aim, Aim());
                Play.Clean();
            }
        }

        [Fact]
        public void TheDeerLeavesBerriesAtTheRestoredGroundAndThreePickedSendItToTheOther()
        {
            using (var play = new Play("Level_9"))
            {
                play.Run(0.5f);
                CUniversalObject west = Named("west_ground"), east = Named("east_ground");
                // Berries are found by names ending 0 to 2 on each side, and all six start with
                // their colliders off; clicking west_ground turns on the three west colliders
                // while both grounds stay idle.
                CUniversalObject[] westBerries = Enumerable.Range(0, 3).Select(k => Named("west_berry_" + k)).ToArray();
                CUniversalObject[] eastBerries = Enumerable.Range(0, 3).Select(k => Named("east_berry_" + k)).ToArray();
                Assert.All(westBerries.Concat(eastBerries), b => Assert.False(b.GetComponent<Collider2D>().enabled));
                Play.Click(west);
                play.Until(() => westBerries.All(b => b.GetComponent<Collider2D>().enabled), 15f);
                Assert.Equal("idle", west.config.getCurrentStage().StageName);
                Assert.Equal("idle", east.config.getCurrentStage().StageName);

                // Picking all three west berries moves east_ground to wait_stage, then its berries
                // turn on while the west ones turn off.
                foreach (CUniversalObject berry in westBerries)
                    Play.Click(berry);
                play.Until(() => east.config.getCurrentStage().StageName == "wait_stage", 15f);
                play.Until(() => eastBerries.All(b => b.GetComponent<Collider2D>().enabled), 10f);
                Assert.All(westBerries, b => Assert.False(b.GetComponent<Collider2D>().enabled));
                Play.Clean();
            }
        }

        [Fact]
        public void TheBrewWakesOnlyTheFlowersThatWereCutAndLeavesTheRocksInTheWay()
        {
            using (var play = new Play("Level_9"))
            {
                play.Run(0.5f);
                // The assertion relies on getUniObjects returning the flowers in the same order:
                // only flowers[0] is cut, and after the brew it is at stage 3 while the uncut one
                // stays at 1; the rocks' waypoint stays dangerous.
                CUniversalObject[] flowers = Level.getUniObjects("evil_flower").ToArray();
                Play.Click(flowers[0]);
                play.Until(() => flowers[0].config.current_stage == 2);
                play.Until(() => Uni("cauldron").config.current_stage == 2, 35f);
                Assert.Equal(new[] { 3, 1 }, flowers.Select(f => f.config.current_stage));
                Assert.True(CWaypoins.Instance.getPoint(Uni("rocks").place_pos).isDanger());
                Play.Clean();
            }
        }

        [Fact]
        public void TheAmuletPieceCountsOnceForItsLevelInTheProfile()
        {
            using (var play = new Play("Level_9"))
            {
                // The profile is created once before the runs, so the amulet counters carry from
                // run to run.
                CProfileManager.createProfile("Ann");
                // Run 0 plays the opened scene, run 1 restarts it and reloads the profile, and run
                // 2 changes scene through CSceneManager; after each pickup both counters must
                // still be 1.
                for (int run = 0; run < 3; run++)
                {
                    if (run == 1)
                    {
                        play.Start("Level_9");
                        CProfileManager.loadProfile("Ann");
                    }
                    if (run == 2)
                    {
                        CLevelController done = Level;
                        CSceneManager.Instance.moveToScene("Level_9");
                        // Level reads CLevelController.Instance, so a different instance shows
                        // that the reload has finished.
                        play.Until(() => Level != done);
                    }
                    GameController.Current_level_number = 9;
                    play.Run(0.5f);
                    Play.Click(Uni("rocks"));
                    play.Until(() => Uni("rocks").config.current_stage == -1);
                    Play.Click(Uni("anh_part"));
                    play.Until(() => Uni("anh_part").config.current_stage == -1);
                    Assert.Equal(1, CProfileManager.getProperty("all_anh_parts"));
                    Assert.Equal(1, CProfileManager.getProperty("anh_part9"));
                }
            }
        }
    }
}
