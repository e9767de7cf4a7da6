/*
 * Plays levels 5 and 6 frame by frame and checks the sorcerer's timed curses on level 5 and the
 * altars' spells on level 6. Uni, Worker, Level and Mana come from InLevel or the statically
 * imported Example.Scenes. Named finds an object in the level's object list by name, and Warning
 * reads a curse's warning marker under the sorcerer. Light clicks an altar and checks its spell
 * while its stage runs and, optionally, after it. Each test starts its level directly through
 * Play's constructor and mostly waits on stage numbers rather than fixed times.
 */
using System;
using System.Linq;
using game;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Example.Scenes;
namespace Tests
{
    // Level_5: the sorcerer's timed stages cast his curses; Level_6: the altars lend their spells while the hero lights them.
    public class SpellsTests : InLevel
    {
        static CUniversalObject Named(string goName) { return Level.objects_list.Find(o => o.name == goName); }
        static bool Warning(string curse) { return Uni("sorcerer").transform.Find(curse + "/warning").gameObject.activeSelf; }

        // The player lights an altar; checks what its spell does while it lasts and after.
        static void Light(Play play, string altar, Action active, Action after = null)
        {
            // Stage 2 is treated as the spell at work and stage 3 as its end, with 0.2 seconds run
            // after each change before the checks. Without an after check the method returns while
            // the spell still runs, so a following Light starts at once.
            CUniversalObject a = Uni(altar);
            Play.Click(a);
            play.Until(() => a.config.current_stage == 2);
            play.Run(0.2f);
            active();
            if (after == null)
                return;
            play.Until(() => a.config.current_stage == 3);
            play.Run(0.2f);
            after();
        }

        /// <summary>
        /// The sorcerer's stages are followed in order. Stage 2 warns of and then breaks bridge_6,
        /// making its waypoint dangerous. Stage 3 drops the tower to upgrade -1 and restores its
        /// default price. Stage 4 disables the speed altar's collider and drops the mill until
        /// stage 5. Rebuilding the bridge clears the danger again.
        /// </summary>
        [Fact]
        public void TheCursesUndoTheBuiltBridgeTheTowerAndTheBuildingsAndSilenceTheAltarsForAStage()
        {
            using (var play = new Play("Level_5"))
            {
                play.Run(0.5f);
                CUniversalObject sorcerer = Uni("sorcerer"), bridge = Named("bridge_6"), altar = Uni("speed_altar");
                UpgradeBuilding tower = Uni("tower").GetComponent<UpgradeBuilding>(), mill = Uni("mill").GetComponent<UpgradeBuilding>();
                Assert.Equal(new[] { 0, 0 }, new[] { tower.Upgrade, mill.Upgrade });

                play.Until(() => sorcerer.config.current_stage == 2);
                Assert.True(Warning("break_bridges"));
                // 4.5 seconds in 0.05-second frames is 90 frames, after which the warning is
                // expected gone and the bridge broken.
                play.Run(4.5f, 0.05f);
                Assert.False(Warning("break_bridges"));
                Assert.Equal(1, bridge.config.current_stage);
                Assert.True(bridge.transform.Find("broken").GetComponent<SpriteRenderer>().enabled);
                Assert.False(bridge.transform.Find("full").GetComponent<SpriteRenderer>().enabled);
                Assert.True(CWaypoins.Instance.getPoint(bridge.place_pos).isDanger());

                play.Until(() => sorcerer.config.current_stage == 3);
                play.Run(5.5f, 0.05f);
                Assert.Equal(-1, tower.Upgrade);
                Assert.False(tower.GetComponent<Tower>().isEnabled());
                Assert.Equal(tower.default_price, Uni("tower").config.getCurrentStage().Need.Resources);

                play.Until(() => sorcerer.config.current_stage == 4);
                Assert.False(altar.GetComponent<Collider2D>().enabled);
                Assert.True(Warning("magic_silence"));
                play.Run(5.5f, 0.05f);
                Assert.Equal(-1, mill.Upgrade);
                play.Until(() => sorcerer.config.current_stage == 5);
                Assert.True(altar.GetComponent<Collider2D>().enabled);

                Play.Click(bridge);
                play.Until(() => bridge.config.current_stage == -1);
                Assert.False(CWaypoins.Instance.getPoint(bridge.place_pos).isDanger());
                Play.Clean();
            }
        }

        /// <summary>
        /// Stage 5 gets a 120-second limit, longer than Until's default of 60. Sending a worker to
        /// bridge_15 puts him outside when stage 6 freezes him. Breaking his ice by click costs 5
        /// mana and destroys the block, and when the sorcerer finishes (-1), every firerain object
        /// is in its active stage.
        /// </summary>
        [Fact]
        public void TheHarvestFreezesTheWorkersOutsideUntilTheirIceIsBrokenAndTheFireRainLightsThePillars()
        {
            using (var play = new Play("Level_5"))
            {
                play.Run(0.5f);
                CUniversalObject sorcerer = Uni("sorcerer"), bridge = Named("bridge_15");
                play.Until(() => sorcerer.config.current_stage == 5, 120f);
                play.Run(17f, 0.05f);
                Play.Click(bridge);
                CWorker worker = null;
                // The assignment inside the condition keeps the worker found, for the later
                // checks.
                play.Until(() => (worker = Worker(bridge)) != null);
                play.Until(() => sorcerer.config.current_stage == 6);
                play.Run(1f);
                Assert.NotNull(worker.GetComponent<WorkerIceBlock>());
                Assert.Null(worker.getTarget());
                Assert.Equal(1, CUnitController.Instance.getWorkers().Count(w => w.GetComponent<WorkerIceBlock>()));

                CUniversalObject ice = Play.Find<CUniversalObject>("ice_block(Clone)");
                int mana = Level.resource[Mana];
                Play.Click(ice);
                play.Until(() => !worker.GetComponent<WorkerIceBlock>());
                Assert.Equal(mana - 5, Level.resource[Mana]);
                // Unity's overloaded bool conversion is false once the ice object is destroyed.
                Assert.False(ice);

                play.Until(() => sorcerer.config.current_stage == -1);
                Assert.All(Level.getUniObjects("firerain"), f => Assert.Equal("active", f.config.getCurrentStage().StageName));
                Play.Clean();
            }
        }

        /// <summary>
        /// The lumber camp starts disabled. The warming spell's stage 2 enables it for the seconds
        /// left until night plus 10, checked to one decimal place. At night (stage 3) it disables
        /// the camp again, freezes its worker and frees the workplace.
        /// </summary>
        [Fact]
        public void GlobalWarmingKeepsTheVillageIcedUntilThawedAndIcesItAgainWithItsWorkersAtNight()
        {
            using (var play = new Play("Level_5"))
            {
                play.Run(0.5f);
                CUniversalObject warming = Uni("warming");
                YankeeBuilding camp = Uni("lumbercamp").GetComponent<YankeeBuilding>();
                Assert.False(camp.GetComponent<Collider2D>().enabled);
                Assert.False(camp.transform.Find("canvas").gameObject.activeSelf);

                Play.Click(warming);
                play.Until(() => warming.config.current_stage == 2);
                Assert.True(camp.GetComponent<Collider2D>().enabled);
                Assert.True(camp.transform.Find("canvas").gameObject.activeSelf);
                Assert.Equal(CLevelTiming.Instance.getSecondToNextNight() + 10f, warming.config.arr_stage[1].WorkTime, 1);

                camp.transform.Find("canvas/lumbercamp_button").GetComponent<Button>().onClick.Invoke();
                // The camp's button sends a worker, and his reference is kept before the night
                // removes him from the workplace.
                play.Until(() => camp.workplaces[0].worker != null);
                CWorker worker = camp.workplaces[0].worker;
                play.Until(() => warming.config.current_stage == 3);
                Assert.False(CLevelTiming.Instance.DayOrNight);
                Assert.False(camp.GetComponent<Collider2D>().enabled);
                Assert.NotNull(worker.GetComponent<WorkerIceBlock>());
                Assert.Null(camp.workplaces[0].worker);
                Play.Clean();
            }
        }

        /// <summary>
        /// Each lasting altar is checked during its spell and after. Freezing pauses enemy bases
        /// and disables their colliders, speed goes from 8 back to 4, and the hero's damage goes
        /// from 1000 back to 1. The field's cooldown goes from 22 back to 30, and the lake turns to
        /// ice and back to water.
        /// </summary>
        [Fact]
        public void LastingAltarsWorkWhileTheirActiveStageRunsAndAreUndoneAfter()
        {
            using (var play = new Play("Level_6"))
            {
                play.Run(5f);
                CEnemyController enemies = CEnemyController.Instance;
                CWorker hero = CUnitController.Instance.getWorkerByType(E_PEOPLE_TYPE.E_HERO);
                CUniversalObject field = Uni("food_field"), lake = Uni("lake");
                Assert.Equal(2, enemies.getAllEnemies().Count);
                Light(play, "freeze_altar", () =>
                {
                    Assert.True(enemies.pause_all_bases);
                    Assert.All(enemies.getAllEnemies(), e => Assert.False(e.isFreedom() || e.GetComponent<Collider>().enabled));
                }, () =>
                {
                    Assert.False(enemies.pause_all_bases);
                    Assert.All(enemies.getAllEnemies(), e => Assert.True(e.isFreedom()));
                });
                Light(play, "speed_altar", () => Assert.Equal(8f, CUnitController.Instance.default_speed), () => Assert.Equal(4f, CUnitController.Instance.default_speed));
                Light(play, "mercenary_altar", () => Assert.Equal(1000f, hero.GetComponent<FightingWeapon>().damage),
                    () => Assert.Equal(1f, hero.GetComponent<FightingWeapon>().damage));
                Light(play, "field_altar", () =>
                {
                    Assert.Equal(22f, field.config.getStageByName("cooldown").WorkTime);
                    Assert.True(field.transform.Find("leafs").gameObject.activeSelf);
                }, () => Assert.Equal(30f, field.config.getStageByName("cooldown").WorkTime));

                Assert.True(CWaypoins.Instance.getPoint(lake.place_pos).isDanger());
                Light(play, "lake_altar", () =>
                {
                    Assert.Equal("ice", lake.config.getCurrentStage().StageName);
                    Assert.False(CWaypoins.Instance.getPoint(lake.place_pos).isDanger());
                    Play.Click(Uni("chest"));
                    // The chest is opened while the lake is ice and its point no longer counts as
                    // danger.
                    play.Until(() => Uni("chest").config.current_stage == -1);
                }, () => Assert.Equal("water", lake.config.getCurrentStage().StageName));
                Play.Clean();
            }
        }

        /// <summary>
        /// One-shot altars are checked only while their stage runs. All enemies from
        /// getAllEnemies(true) die and every fire ends. ice_12 melts while ice_13 stays, raising
        /// the workers from 3 to 4. The gold mine and tree, once worked, regrow to active1 and
        /// stage 3.
        /// </summary>
        [Fact]
        public void OneShotAltarsKillEvenAltarOnlyEnemiesPutOutTheFiresThawAVillagerAndRegrowGoldAndTrees()
        {
            using (var play = new Play("Level_6"))
            {
                play.Run(5f);
                Light(play, "kill_altar", () => Assert.All(CEnemyController.Instance.getAllEnemies(true), e => Assert.False(e.isAlive())));
                Light(play, "fire_altar", () => Assert.All(Level.getUniObjects("fire"), f => Assert.Equal(-1, f.config.current_stage)));
                Assert.Equal(3, CUnitController.Instance.getAllWarkersByType(E_PEOPLE_TYPE.E_WORKER).Count);
                Light(play, "ice_altar", () => Assert.Equal(new[] { -1, 1 }, new[] { Named("ice_12"), Named("ice_13") }.Select(i => i.config.current_stage)));
                play.Until(() => CUnitController.Instance.getAllWarkersByType(E_PEOPLE_TYPE.E_WORKER).Count == 4);

                CUniversalObject mine = Uni("gold_mine"), tree = Uni("tree");
                Play.Click(mine);
                Play.Click(tree);
                play.Until(() => mine.config.current_stage == 2 && tree.config.current_stage == 2);
                Light(play, "gold_altar", () => Assert.Equal("active1", mine.config.getCurrentStage().StageName));
                Light(play, "tree_altar", () => Assert.Equal(3, tree.config.current_stage));
                // Clicking the regrown mine takes it back to stage 2, so it can be worked again.
                Play.Click(mine);
                play.Until(() => mine.config.current_stage == 2);
                Play.Clean();
            }
        }

        /// <summary>
        /// The dragon altar clicked by day stays at stage 1, while the kill altar lights by day. At
        /// night the kill altar ignores a click, and the dragon altar lights, brings the day and
        /// moves the dragon to the expected position. Once back at stage 1 by day, the dragon altar
        /// again ignores a click.
        /// </summary>
        [Fact]
        public void TheDragonAltarOnlyAnswersAtNightAndBringsBackTheDayAndTheKillAltarOnlyByDayRoundAfterRound()
        {
            using (var play = new Play("Level_6"))
            {
                play.Run(1f);
                CUniversalObject dragonAltar = Uni("dragon_altar"), kill = Uni("kill_altar");
                Play.Click(dragonAltar);
                play.Run(3f);
                Assert.Equal(1, dragonAltar.config.current_stage);
                Light(play, "kill_altar", () => { });

                // The wait for night, with the kill altar back at stage 1, has a 70-second limit.
                play.Until(() => !CLevelTiming.Instance.DayOrNight && kill.config.current_stage == 1, 70f);
                play.Run(0.2f);
                Play.Click(kill);
                play.Run(3f);
                Assert.Equal(1, kill.config.current_stage);

                GameObject dragon = GameObject.Find("peaceful_dragon");
                Light(play, "dragon_altar", () =>
                {
                    Assert.True(CLevelTiming.Instance.DayOrNight);
                    Assert.True(dragon.GetComponentInChildren<ParticleSystem>().isPlaying);
                });
                play.Run(5f);
                Assert.True(Vector3.Distance(new Vector3(10f, 7.5f, 5f), dragon.transform.position) < 0.01f);
                play.Until(() => dragonAltar.config.current_stage == 1);
                Play.Click(dragonAltar);
                play.Run(3f);
                Assert.Equal(1, dragonAltar.config.current_stage);
                Play.Clean();
            }
        }
    }
}
