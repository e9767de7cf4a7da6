/*
 * Plays Level_2 through its buildings and units. Each fact starts the level with StartLevel and
 * acts through object clicks, direct button invocations or raw mouse input. It then waits on game
 * state with play.Until or play.Run before asserting stages, stocks, markers and unit states. Uni,
 * Art, Stock, Worker, Res and the resource names come from the InLevel base or the static
 * Example.Scenes import. Build clicks a building and blocks until its Upgrade counter has stepped
 * once, which lets facts chain upgrades and compare prices level by level.
 */
using System.Collections.Generic;
using System.Linq;
using game;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static Example.Scenes;
namespace Tests
{
    // Level_2: the level's buildings and unit helpers as the scene joins them (stage interactions, building buttons).
    public class BuildingsTests : InLevel
    {
        /// <summary>
        /// Re-read on every access, so counts include workers added after the level started.
        /// </summary>
        static IList<CWorker> Units { get { return CUnitController.Instance.getWorkers(); } }
        /// <summary>
        /// The first entry of getAllEnemies(true); the facts on this level use it as the skeleton.
        /// </summary>
        static CEnemy Skeleton { get { return CEnemyController.Instance.getAllEnemies(true)[0]; } }
        /// <summary>
        /// Invokes onClick directly, so no pointer event or raycast is involved.
        /// </summary>
        static void Press(string button) { Play.Find<Button>(button).onClick.Invoke(); }

        static Play StartLevel()
        {
            var play = new Play("Level_2");
            // Half a second of play lets the start-up frames run before a fact acts.
            play.Run(0.5f);
            return play;
        }

        internal static void Build(Play play, string name)
        {
            UpgradeBuilding building = Uni(name).GetComponent<UpgradeBuilding>();
            // Upgrade is read before the click, and the wait is for exactly one step. That way one
            // Build call never waits through two upgrades; starting from -1, the first build waits
            // for 0.
            int next = building.Upgrade + 1;
            Play.Click(Uni(name));
            play.Until(() => building.Upgrade == next);
            // A short run after the step so the frames that follow the change have run before
            // callers assert.
            play.Run(0.1f);
        }

        [Fact]
        public void TheHeroJoinsOnHisFirstFrameAndTheHutBringsTwoWorkersAfterItsTimer()
        {
            using (var play = StartLevel())
            {
                Assert.NotNull(CUnitController.Instance.getWorkerByType(E_PEOPLE_TYPE.E_HERO));
                Assert.Equal(1000, Stock(Art("hero")));
                Play.Click(Uni("hut"));
                // current_stage -1 is the value these facts treat as a finished object.
                play.Until(() => Uni("hut").config.current_stage == -1);
                play.Run(0.9f);
                // 0.9 s after the hut finishes, the worker stock is 3, and it must reach 5 within
                // 3 s. The six units then match five workers and the hero.
                Assert.Equal(3, Stock(Art("worker")));
                play.Until(() => Stock(Art("worker")) == 5, 3f);
                Assert.Equal(6, Units.Count);
                Play.Clean();
            }
        }

        [Fact]
        public void ATentWorkerBecomesAWarriorFightsTheSkeletonAndASecondPressFreesHim()
        {
            using (var play = StartLevel())
            {
                CUniversalObject tent = Uni("military_tent");
                Press("tent_button");
                CWorker warrior = null;
                // The assignment inside the lambda keeps the worker found at the tent, so later
                // asserts use that same unit. The wait ends only once he also has a
                // FightingWeapon.
                play.Until(() => (warrior = Worker(tent)) != null && warrior.GetComponent<FightingWeapon>());
                Assert.StartsWith("warrior_material", warrior.transform.Find("image/body").GetComponent<SkinnedMeshRenderer>().sharedMaterial.name);
                // Waits up to 40 s for the skeleton to be fightable and for the warrior's animator
                // to be in the Fight state, then checks the weapon's target.
                play.Until(() => Skeleton.fight_enable && warrior.getCurrentStateInfo().IsName("Fight"), 40f);
                Assert.Equal(Skeleton, warrior.GetComponent<FightingWeapon>().target_enemy);

                // A second press of the same button must remove the weapon within 30 s. After that
                // the warrior has no target, the skeleton cannot fight, and the tent's stage is
                // back at 1.
                Press("tent_button");
                play.Until(() => !warrior.GetComponent<FightingWeapon>(), 30f);
                Assert.Null(warrior.getTarget());
                Assert.False(Skeleton.fight_enable);
                Assert.Equal(1, tent.config.current_stage);
                Play.Clean();
            }
        }

        [Fact]
        public void TheTowerIsSilentUntilBuiltThenFiresAtTheSkeletonInItsRange()
        {
            using (var play = StartLevel())
            {
                Tower tower = Uni("tower").GetComponent<Tower>();
                ParticleSystem flash = tower.transform.Find("fire_flash").GetComponent<ParticleSystem>();
                // Before any build, isEnabled is false; one Build makes it true.
                Assert.False(tower.isEnabled());
                Build(play, "tower");
                Assert.True(tower.isEnabled());
                // A playing flash is taken as a shot. At that moment the skeleton must lie inside
                // the radar collider and the bullet sprite must be shown; once the flash stops,
                // the sprite is hidden.
                play.Until(() => flash.isPlaying, 40f);
                Assert.True(tower.radar.OverlapPoint(Skeleton.transform.position));
                Assert.True(tower.bullet.GetComponent<SpriteRenderer>().enabled);
                play.Until(() => !flash.isPlaying);
                Assert.False(tower.bullet.GetComponent<SpriteRenderer>().enabled);
                Play.Clean();
            }
        }

        [Fact]
        public void TheGoblinTowerConfusesWorkersInItsRangeForItsTimeUntilTheHeroPullsItDown()
        {
            using (var play = StartLevel())
            {
                Tower tower = Uni("goblin_tower").GetComponent<Tower>();
                Play.Click(Uni("chest"));
                CWorker worker = null;
                // The chest order sends a worker, and Worker is polled until someone is assigned.
                play.Until(() => (worker = Worker(Uni("chest"))) != null);
                play.Until(() => worker.soft_contusion, 20f);
                Assert.Null(worker.getTarget());
                Assert.True(worker.transform.Find("contusion").gameObject.activeSelf);
                // 3.1 s after the contusion is seen, it has worn off.
                play.Run(3.1f);
                Assert.False(worker.soft_contusion);
                // Clicking the goblin tower itself must disable it within 20 s.
                Play.Click(Uni("goblin_tower"));
                play.Until(() => !tower.isEnabled(), 20f);
                Play.Clean();
            }
        }

        [Fact]
        public void EachUpgradeSetsTheNextPriceImageAndTimeAndTheTopLevelCannotBePressed()
        {
            using (var play = StartLevel())
            {
                CUniversalObject mill = Uni("mill");
                // The Stage is read once before any build. Its Need and WorkTime are read again
                // after each upgrade, so this same instance is expected to carry the next price
                // and time.
                Stage build = mill.config.getCurrentStage();
                CImageHolder image = mill.transform.Find("main_image").GetComponent<CImageHolder>();
                // Kept from before the first build and checked again after the upgrades.
                List<Sprite> frames = image.Sprites;
                Assert.Null(GameObject.Find("mill_button1"));
                Build(play, "mill");
                // Four values in one array compare: one building built, one mill_built stock, a
                // next price of 20 wood, and image index 1.
                Assert.Equal(new[] { 1, 1, 20, 1 }, new[] { Level.buildings_built, Stock(Art("mill_built")), build.Need.Resources[Wood], image.currentIndex });
                Assert.NotNull(GameObject.Find("mill_button1"));
                Assert.Equal(Art("mill2"), frames.Last());
                // Work time goes 3 s after the first upgrade, then 4 s with a price of 30 after
                // the second.
                Assert.Equal(3f, build.WorkTime);
                Build(play, "mill");
                Assert.Equal(30, build.Need.Resources[Wood]);
                Assert.Equal(4f, build.WorkTime);
                Build(play, "mill");
                // After the third build the building cannot be pressed. A click then sends no
                // worker, buildings_built stays 1, and the sprite list holds 4 frames.
                Assert.True(build.not_press);
                Assert.Equal(1, Stock(Art("mill_max_objective")));
                Play.Click(mill);
                play.Run(0.5f);
                Assert.Null(Worker(mill));
                Assert.Equal(new[] { 1, 4 }, new[] { Level.buildings_built, frames.Count });
                Play.Clean();
            }
        }

        [Fact]
        public void WithTheTreesWoodThePlayerTopsTheMillLightsTheLanternsAndWins()
        {
            using (var play = StartLevel())
            {
                // Orders on the flag, tree, bush and both lanterns are queued in one pass.
                foreach (string name in new[] { "flag", "tree", "berry_bush", "lantern1", "lantern2" })
                    Play.Click(Uni(name));
                // Once the flag's marker state has fallen to 0, the flag is clicked a second time.
                play.Until(() => Uni("flag").getVMarkerState() == 0);
                Play.Click(Uni("flag"));
                Build(play, "mill");
                Build(play, "mill");
                // The third mill build waits for a wood stock of 30.
                play.Until(() => Stock(Wood) == 30);
                Build(play, "mill");
                play.Until(() => Level.level_result.gameObject.activeSelf, 5f);
                Play.Clean();
            }
        }

        [Fact]
        public void TheEarthquakeBreaksTheMillBackToItsBuildPlaceAndSendsItsWorkerOut()
        {
            using (var play = StartLevel())
            {
                CUniversalObject mill = Uni("mill");
                UpgradeBuilding building = mill.GetComponent<UpgradeBuilding>();
                Build(play, "mill");
                Build(play, "mill");
                Build(play, "mill");
                // Sends a worker into the mill's first workplace, which is polled until it holds
                // him.
                Press("mill_button1");
                WorkerPlaceInBuilding place = mill.GetComponent<YankeeBuilding>().workplaces[0];
                play.Until(() => place.worker);
                CWorker worker = place.worker;
                // Waits for the earthquake to drop Upgrade back to -1, the value it had before any
                // build.
                Play.Wait(() => building.Upgrade == -1, 110f, 0.1f);
                // After the break the price is back to 10 wood, mill_built is 0, the image holds 2
                // sprites, and the worker is outside with his place emptied.
                Assert.Equal(10, mill.config.getCurrentStage().Need.Resources[Wood]);
                Assert.Equal(0, Stock(Art("mill_built")));
                Assert.Equal(2, mill.transform.Find("main_image").GetComponent<CImageHolder>().Sprites.Count);
                Assert.True(worker.isVisible());
                Assert.Null(place.worker);
                // Adding 30 wood pays for two more builds, after which the price again reads 30,
                // as after the second upgrade in the upgrade fact.
                Level.AddResource(Res(Wood, 30));
                Build(play, "mill");
                Build(play, "mill");
                Assert.Equal(30, mill.config.getCurrentStage().Need.Resources[Wood]);
            }
        }

        [Fact]
        public void WorkersInsideTheMillProduceFoodOnItsTimerUntilCalledBack()
        {
            using (var play = StartLevel())
            {
                Build(play, "mill");
                WorkerPlaceInBuilding place = Uni("mill").GetComponent<YankeeBuilding>().workplaces[0];
                Press("mill_button1");
                // A worker who is in the place but no longer visible is inside the mill.
                play.Until(() => place.worker && !place.worker.isVisible());
                int food = Stock(Food);
                // 10.5 s inside yields exactly 20 food. The second press shows the worker at once,
                // and a further 11 s adds nothing.
                play.Run(10.5f);
                Assert.Equal(food + 20, Stock(Food));
                CWorker worker = place.worker;
                Press("mill_button1");
                Assert.True(worker.isVisible());
                play.Run(11f);
                Assert.Equal(food + 20, Stock(Food));
                Play.Clean();
            }
        }

        [Fact]
        public void ABagOfFoodBroughtToTheMillIsQueuedAndComesOutTimesItsRatio()
        {
            using (var play = StartLevel())
            {
                Build(play, "mill");
                Press("mill_button1");
                // Presses and releases the right button; only the press gets its own frame, and
                // the release is seen on the next frame that runs.
                System.Action rightClick = () =>
                {
                    Host.MouseButton(1, true);
                    Host.Frame();
                    Host.MouseButton(1, false);
                };
                rightClick();
                // A right click away from the button leaves the mill place's marker at 1. With the
                // pointer entered on the button, a right click drops it to 0.
                Assert.Equal(1, Uni("mill_place1").getVMarkerState());
                GameObject button = Play.Find<Button>("mill_button1").gameObject;
                button.GetComponent<IPointerEnterHandler>().OnPointerEnter(new PointerEventData());
                rightClick();
                button.GetComponent<IPointerExitHandler>().OnPointerExit(new PointerEventData());
                Assert.Equal(0, Uni("mill_place1").getVMarkerState());
                Press("mill_button1");
                play.Until(() => Uni("mill_place1").getFirstWorker());
                Play.Click(Uni("field"));
                var gains = new List<int>();
                int food = Stock(Food);
                // Records every non-zero change in food between polls. Example: food going from 40
                // to 55 records 15, which ends the wait; a gain of 10 must never appear.
                play.Until(() =>
                {
                    if (Stock(Food) != food)
                        gains.Add(Stock(Food) - food);
                    food = Stock(Food);
                    return gains.Contains(15);
                }, 20f);
                Assert.DoesNotContain(10, gains);
                Play.Clean();
            }
        }

        [Fact]
        public void TheBellDropsEveryOrderAndCallsTheWorkersOnTheRoadsToIt()
        {
            using (var play = StartLevel())
            {
                CUniversalObject mill = Uni("mill"), bell = Uni("bell");
                Play.Click(mill);
                CWorker worker = null;
                play.Until(() => (worker = Worker(mill)) != null);
                // When the bell is clicked, the worker is assigned at the mill and the flag holds
                // an order. The bell becomes his target, both markers drop to 0, and wood reads
                // 60.
                Play.Click(Uni("flag"));
                Play.Click(bell);
                Assert.Equal(bell, worker.getTarget());
                Assert.Equal(new[] { 0, 0, 60 }, new[] { mill.getVMarkerState(), Uni("flag").getVMarkerState(), Stock(Wood) });
                play.Until(() => bell.getFirstWorker() == worker);
                Play.Clean();
            }
        }

        [Fact]
        public void TheBoulderTakesTheHeroAndThenAWorkerWhoWorkTogether()
        {
            using (var play = StartLevel())
            {
                CUniversalObject boulder = Uni("boulder");
                // Two clicks place two markers. The wait needs two arrived workers, and then the
                // boulder must finish.
                Play.Click(boulder);
                Play.Click(boulder);
                Assert.Equal(2, boulder.getVMarkerState());
                play.Until(() => boulder.getArrivedWorkersCount() == 2);
                play.Until(() => boulder.config.current_stage == -1);
                Play.Clean();
            }
        }

        [Fact]
        public void TheTrapTakesAWorkerOnItsRoadUntilHeIsFreedAndItsImageCounts()
        {
            using (var play = StartLevel())
            {
                CUniversalObject trap = Uni("trap");
                Play.Click(Uni("berry_bush"));
                // The berry-bush order is what brings the trap to stage 2. Single then requires
                // exactly one scary unit and throws otherwise.
                play.Until(() => trap.config.current_stage == 2);
                CWorker captive = Units.Single(w => w.isWorkerScary());
                Assert.True(trap.GetComponent<Collider2D>().enabled);
                Assert.True(Level.objectivesController.objectives[0].ready);
                // Clicking the trap frees the captive; half a second after it finishes he is no
                // longer scary and the Trap component is disabled.
                Play.Click(trap);
                play.Until(() => trap.config.current_stage == -1);
                play.Run(0.5f);
                Assert.False(captive.isWorkerScary());
                Assert.False(trap.GetComponent<Trap>().enabled);
                Play.Clean();
            }
        }

        [Fact]
        public void TheCursedChestFreezesItsWorkerUntilTheIceIsBrokenAndHeTakesNoOrder()
        {
            using (var play = StartLevel())
            {
                Play.Click(Uni("cursed_chest"));
                CWorker frozen = null;
                // The frozen worker is found by his WorkerIceBlock component.
                play.Until(() => (frozen = Units.FirstOrDefault(w => w.GetComponent<WorkerIceBlock>())) != null);
                CUniversalObject ice = Play.Find<CUniversalObject>("ice(Clone)");
                // A flag order must go to a different worker while the frozen one keeps no target.
                Play.Click(Uni("flag"));
                play.Until(() => Worker(Uni("flag")));
                Assert.NotEqual(frozen, Worker(Uni("flag")));
                Assert.Null(frozen.getTarget());

                Play.Click(ice);
                play.Until(() => !frozen.GetComponent<WorkerIceBlock>());
                play.Run(0.5f);
                // Unity's bool conversion is false for a destroyed object, so this checks that the
                // ice is gone. The freed worker is not scary, and mana is 25.
                Assert.False(ice);
                Assert.False(frozen.isWorkerScary());
                Assert.Equal(25, Stock(Mana));
                Play.Clean();
            }
        }

        [Fact]
        public void AnIceBlockMeltsWhenItsTimeEnds()
        {
            using (var play = StartLevel())
            {
                CUniversalObject prefab = Play.Find<HarvestOfLife>().iceblock_prefab;
                CWorker worker = Units.First(w => w.unit_type == E_PEOPLE_TYPE.E_WORKER);
                // Captures the worker and adds a 2 s ice block by hand, without the chest.
                worker.takeCaptiveMe();
                worker.gameObject.AddComponent<WorkerIceBlock>().createIceBlockObject(prefab, 2f, true);
                // At 1 s the animator is off. By 2.5 s, past the 2 s time, it is back on and both
                // the component and the ice object are gone.
                play.Run(1f);
                Animator animator = worker.transform.Find("image").GetComponent<Animator>();
                Assert.False(animator.enabled);
                play.Run(1.5f);
                Assert.True(animator.enabled);
                Assert.Null(worker.GetComponent<WorkerIceBlock>());
                Assert.Null(GameObject.Find("ice(Clone)"));
            }
        }

        [Fact]
        public void AltarsAndTheTavernChangeTheWorkersSpeedAndTheFountainUndoesTheSlowing()
        {
            using (var play = StartLevel())
            {
                CUnitController units = CUnitController.Instance;
                Play.Click(Uni("speed_altar"));
                // default_speed goes to 6 with the altar, 4 after the tavern, and 6 again with the
                // fountain. It reads 4 once the altar returns to stage 1 within 25 s.
                play.Until(() => units.default_speed == 6f);
                Play.Click(Uni("tavern"));
                play.Until(() => units.default_speed == 4f);
                Play.Click(Uni("fountain"));
                play.Until(() => units.default_speed == 6f);
                play.Until(() => Uni("speed_altar").config.current_stage == 1, 25f);
                Assert.Equal(4f, units.default_speed);
                Play.Clean();
            }
        }

        [Fact]
        public void ShieldsAndUntouchablesKeepWorkersFromBeingScaredWhileTheirAltarsWork()
        {
            using (var play = StartLevel())
            {
                CWorker worker = Units.First(w => w.unit_type == E_PEOPLE_TYPE.E_WORKER);
                Play.Click(Uni("shield_altar"));
                play.Until(() => Uni("shield_altar").config.current_stage == 2);
                // While the shield altar is at stage 2, every unit's shield is on and ScareMe
                // returns false for the chosen worker.
                Assert.All(Units, w => Assert.True(w.GetComponent<WorkerShield>().shield_enabled));
                Assert.False(worker.ScareMe());
                Play.Click(Uni("ghost_altar"));
                play.Until(() => Uni("ghost_altar").config.current_stage == 2);
                // After the shield ends, the untouchable flag still keeps ScareMe false. Only when
                // that flag ends as well does ScareMe return true.
                play.Until(() => !worker.GetComponent<WorkerShield>().shield_enabled, 20f);
                Assert.True(worker.GetComponent<WorkerUntouch>().untouch_enabled);
                Assert.False(worker.ScareMe());
                play.Until(() => !worker.GetComponent<WorkerUntouch>().untouch_enabled, 20f);
                Assert.True(worker.ScareMe());
            }
        }

        [Fact]
        public void TheLeverBreaksEveryDamStoneAndThePigstyLetsTheSkeletonOutAtOnce()
        {
            using (var play = StartLevel())
            {
                // The stone list is taken before the clicks. Lever and pigsty are clicked
                // together; the skeleton must show within 6 s, and every stone must finish within
                // 10 s with image index 2.
                List<CUniversalObject> stones = Level.getUniObjects("dam_stone");
                Play.Click(Uni("dam_lever"));
                Play.Click(Uni("pigsty"));
                play.Until(() => Skeleton.isVisible(), 6f);
                play.Until(() => stones.All(s => s.config.current_stage == -1), 10f);
                Assert.All(stones, s => Assert.Equal(2, s.transform.Find("main_image").GetComponent<CImageHolder>().currentIndex));
                Play.Clean();
            }
        }

        [Fact]
        public void FlagMarkersAndLitLanternsCountTowardTheirObjectives()
        {
            using (var play = StartLevel())
            {
                List<CObective> goals = Level.objectivesController.objectives;
                Play.Click(Uni("flag"));
                play.Until(() => Uni("flag").getVMarkerState() == 0);
                // The flag goal stays unready when the marker reaches 0 and becomes ready on the
                // second click.
                Assert.False(goals[1].ready);
                Play.Click(Uni("flag"));
                Assert.True(goals[1].ready);
                Play.Click(Uni("lantern1"));
                play.Until(() => Uni("lantern1").config.current_stage == -1);
                // One lit lantern moves the gate to stage 1. The second one finishes the gate and
                // makes goal 2 ready.
                Assert.Equal(1, Uni("gate").config.current_stage);
                Play.Click(Uni("lantern2"));
                play.Until(() => Uni("gate").config.current_stage == -1);
                Assert.True(goals[2].ready);
                Play.Clean();
            }
        }

        [Fact]
        public void TheHerosStrikeSoundsTurnsAndAtItsEndSendsHimHomeAndPutsHisStaffAway()
        {
            using (var play = StartLevel())
            {
                CWorker hero = CUnitController.Instance.getWorkerByType(E_PEOPLE_TYPE.E_HERO);
                GameObject image = hero.transform.Find("image").gameObject, staff = image.transform.Find("staff").gameObject;
                CUniversalObject rock = Uni("spring_rock");
                Play.Click(rock);
                // An active staff marks the start of the strike. At 0.25 s the image's clip must
                // be staff_strike, and the rotation at that moment must have changed 0.3 s later.
                play.Until(() => staff.activeSelf);
                play.Run(0.25f);
                Assert.Equal("staff_strike", image.GetComponent<AudioSource>().clip.name);
                Quaternion facingTheRock = hero.transform.rotation;
                play.Run(0.3f);
                Assert.NotEqual(facingTheRock, hero.transform.rotation);
                // Once the staff is put away within 2 s, the rock is working and the hero is
                // moving.
                play.Until(() => !staff.activeSelf, 2f);
                Assert.True(rock.is_working_now);
                Assert.True(hero.isMoving);
                Play.Clean();
            }
        }

        [Fact]
        public void TheTowersPictureFollowsItsBuildAndKeepsTheUpgradeImage()
        {
            using (var play = StartLevel())
            {
                CUniversalObject tower = Uni("tower");
                CImageHolder frames = tower.transform.Find("main_image").GetComponent<CImageHolder>();
                Play.Click(tower);
                // Past 1.1 s of work the image index is 1. At Upgrade 0 it is 3, and 0.1 s later
                // sprite 4 is tower_up1.
                play.Until(() => tower.current_work_time > 1.1f);
                Assert.Equal(1, frames.currentIndex);
                play.Until(() => tower.GetComponent<UpgradeBuilding>().Upgrade == 0);
                Assert.Equal(3, frames.currentIndex);
                play.Run(0.1f);
                Assert.Equal(Art("tower_up1"), frames.Sprites[4]);
                Play.Clean();
            }
        }
    }
}
