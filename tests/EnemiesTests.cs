/*
 * Plays Level_3 and Level_4 and checks enemy behaviour from outside. Enemies come from
 * CEnemyController, units from CUnitController, and stock and objectives from Level, while fields
 * such as awards, count and current_stage are read by name with Get. Static helpers start a level,
 * send a worker by clicking an object and polling for the worker, wait for an enemy of a type to
 * be alive and visible, and kill one by clicking it. Level_4 helpers also pass its opening dialog,
 * pay a knight boss with mercenary clicks and strike it with a chosen fighter. Most checks poll
 * conditions with time limits rather than counting frames.
 */
using System.Collections.Generic;
using System.Linq;
using game;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Example.Scenes;
namespace Tests
{
    // Level_3: the simple enemies on their roads round the castle (skeletons west by the tree, the witch south-west by night,
    // boars to the field east, the goblin woodcutter to the sawmill south-east, mushrooms north-west, goblins north-east by
    // their base, the succubus far north-west, scorpions over the bridge far north-east), the hero, the dog from its kennel,
    // the unicorn and its food.
    public class EnemiesTests : InLevel
    {
        /// <summary>
        /// Returns the worker CUnitController gives for that people type. BuildKennel's wait allows
        /// this to be null until the unit exists.
        /// </summary>
        static CWorker Unit(E_PEOPLE_TYPE type) { return CUnitController.Instance.getWorkerByType(type); }
        /// <summary>
        /// Finds the first enemy base with that path_name. First throws if there is none, which
        /// fails the test.
        /// </summary>
        static EnemyBase Base(string path) { return CEnemyController.Instance.enemies_base.First(b => b.path_name == path); }
        /// <summary>
        /// Takes the first enemy of type T from getAllEnemies(true). First throws when the level
        /// has no enemy of that type.
        /// </summary>
        static T Enemy<T>() where T : CEnemy { return CEnemyController.Instance.getAllEnemies(true).OfType<T>().First(); }
        /// <summary>
        /// An enemy counts as on screen only when it is both alive and visible.
        /// </summary>
        static bool Shown(CEnemy e) { return e.isAlive() && e.isVisible(); }

        /// <summary>
        /// Every Level_3 test starts half a second into the level.
        /// </summary>
        static Play StartLevel()
        {
            var play = new Play("Level_3");
            play.Run(0.5f);
            return play;
        }

        /// <summary>
        /// Forwards to Play.Wait with a default limit of 60 seconds in steps of 0.05 seconds.
        /// </summary>
        static void Wait(System.Func<bool> condition, float seconds = 60f, float dt = 0.05f)
        {
            Play.Wait(condition, seconds, dt);
        }

        /// <summary>
        /// Walks the awards list of CInGameAwards and returns the count of the entry with that
        /// name. A result of -1 means no entry by that name, so a Wait on a positive count keeps
        /// polling until the award is recorded.
        /// </summary>
        static int Award(string name)
        {
            foreach (object a in Get<System.Collections.IList>(CInGameAwards.Instance, "awards"))
                if (Get<string>(a, "name") == name)
                    return Get<int>(a, "count");
            return -1;
        }

        /// <summary>
        /// Clicks the object and polls until Worker reports a worker for it. The assignment inside
        /// the lambda keeps the last result, so the returned worker is the one found when the wait
        /// ended.
        /// </summary>
        static CWorker Send(Play play, CUniversalObject target)
        {
            Play.Click(target);
            CWorker worker = null;
            play.Until(() => (worker = Worker(target)) != null);
            return worker;
        }

        /// <summary>
        /// Any visits each enemy of type T and stores it in enemy before testing Shown. When Any
        /// stops on a match, enemy holds that alive, visible one. If the 60-second wait runs out,
        /// enemy is the last one tested.
        /// </summary>
        static T Appears<T>() where T : CEnemy
        {
            T enemy = null;
            Wait(() => CEnemyController.Instance.getAllEnemies(true).OfType<T>().Any(e => Shown(enemy = e)));
            return enemy;
        }

        /// <summary>
        /// Waits until the enemy is on screen before clicking it, then waits up to 60 seconds for
        /// it to stop being alive.
        /// </summary>
        static void Kill(CEnemy enemy)
        {
            Wait(() => Shown(enemy));
            Play.Click(enemy);
            Wait(() => !enemy.isAlive());
        }

        /// <summary>
        /// Sending a worker to the kennel builds it. The dog is returned once CUnitController has
        /// one and it is in a free state, ready for commands.
        /// </summary>
        static CWorker BuildKennel(Play play)
        {
            Send(play, Uni("kennel"));
            CWorker dog = null;
            Wait(() => (dog = Unit(E_PEOPLE_TYPE.E_DOG)) != null && dog.isFreeState());
            return dog;
        }

        /// <summary>
        /// Panic and being held are read from the worker's current animator state, PanickGoHome and
        /// PauseWait.
        /// </summary>
        static bool Panics(CWorker w) { return w.getCurrentStateInfo().IsName("PanickGoHome"); }
        static bool Held(CWorker w) { return w.getCurrentStateInfo().IsName("PauseWait"); }

        [Fact]
        public void EnemiesComeOnTheirTimerWalkTheirPathAndComeBackAfterDeathTillTheObjectiveIsMet()
        {
            using (var play = StartLevel())
            {
                EnemySkeleton skeleton = Enemy<EnemySkeleton>();
                // The scorpion base starts disabled. It is checked again at the end of the test,
                // after the bridge has been worked and night has come.
                Assert.False(Base("scorpion_path").Enable);
                Send(play, Uni("bridge"));
                // Two seconds in, the skeleton is not yet visible, so it comes on a timer. It
                // first appears at (-12, -3), walks east past x = -4.1 and then turns back west
                // beyond x = -6.
                play.Run(2f);
                Assert.False(skeleton.isVisible());
                play.Until(() => skeleton.isVisible());
                Assert.Equal(new Vector2(-12f, -3f), (Vector2)skeleton.transform.position);
                play.Until(() => skeleton.transform.position.x > -4.1f);
                play.Until(() => skeleton.transform.position.x < -6f);

                // The first kill adds one skeleton artifact and resets the base's currentCount to
                // 0. The wait of 4 seconds followed by a limit of 2 means the skeleton returns
                // more than 4 and at most 6 seconds after vanishing.
                Kill(skeleton);
                Assert.Equal(1, Stock(Art("skeleton")));
                play.Until(() => !skeleton.isVisible());
                Assert.Equal(0, Base("skeleton_path").currentCount);
                play.Run(4f);
                Assert.False(skeleton.isVisible());
                play.Until(() => skeleton.isVisible(), 2f);

                // The second kill completes the skeleton objective. The skeleton then stays away
                // for at least 10 seconds and its base is disabled.
                Kill(skeleton);
                Assert.True(Level.objectivesController.isObjectiveComplete(Art("skeleton")));
                play.Run(10f, 0.05f);
                Assert.False(skeleton.isVisible());
                Assert.False(Base("skeleton_path").Enable);

                EnemyWitch witch = Enemy<EnemyWitch>();
                Assert.False(witch.isVisible());
                // The witch is still hidden by day and shows within 3 seconds of DayOrNight
                // turning false.
                play.Until(() => !CLevelTiming.Instance.DayOrNight, 40f);
                play.Until(() => Shown(witch), 3f);

                Assert.True(Base("scorpion_path").Enable);
                Assert.True(Enemy<EnemyScorpion>().isVisible());
                Play.Clean();
            }
        }

        [Fact]
        public void AWorkerNearAnEnemyPanicsHomeAndAKickedOneIsHeldByTheGoblinsTillBoughtFree()
        {
            using (var play = StartLevel())
            {
                CUniversalObject tree = Uni("tree"), goblinBase = Uni("goblin_base");
                // The worker sent to the gold mine is kicked away unseen and ends at the goblin
                // base's x, to one decimal place, held in PauseWait. Workers then drop to 2 and
                // one captive is counted, while the base's stage needs 10 gold.
                CWorker worker = Send(play, Uni("gold_mine"));
                Wait(() => !worker.isVisible());
                Assert.Equal(goblinBase.transform.position.x, worker.transform.position.x, 1);
                Assert.True(Held(worker));
                Assert.Equal(2, Stock(Art("worker")));
                Assert.Equal(1, Stock(Art("captive")));
                Assert.Equal(10, goblinBase.config.getCurrentStage().Need.Resources[Gold]);
                // Working the goblin base brings the worker back into view. Gold stock reads 10
                // and workers 3 again, and the worker calms within 5 seconds while the base's
                // stage becomes not_press.
                Send(play, goblinBase);
                Wait(() => worker.isVisible());
                Assert.Equal(10, Stock(Gold));
                Assert.Equal(3, Stock(Art("worker")));
                Wait(() => !worker.isWorkerScary(), 5f);
                Assert.True(goblinBase.config.getCurrentStage().not_press);

                // With a skeleton on screen, a worker sent to the tree panics home, loses its
                // target and leaves the tree at stage 1.
                Appears<EnemySkeleton>();
                worker = Send(play, tree);
                Wait(() => Panics(worker));
                Assert.Null(worker.getTarget());
                Assert.Equal(1, tree.config.current_stage);
                Play.Clean();
            }
        }

        [Fact]
        public void TheSuccubusLeadsHerCatchHomeThenVanishesAndLetsThemGo()
        {
            using (var play = StartLevel())
            {
                EnemySuccubus succubus = Appears<EnemySuccubus>();
                CWorker worker = Send(play, Uni("orchard"));
                // The orchard worker is caught and held without moving for 2.5 seconds.
                Wait(() => Held(worker));
                Vector3 caught = worker.transform.position;
                play.Run(2.5f);
                Assert.Equal(caught, worker.transform.position);
                // When the succubus dies she is at x = -6 and the worker is away from where it was
                // caught. The worker then calms within 3 seconds, she vanishes within 5, and her
                // base's currentCount returns to 0.
                Wait(() => !succubus.isAlive(), 5f);
                Assert.Equal(-6f, succubus.transform.position.x, 1);
                Assert.NotEqual(caught.x, worker.transform.position.x, 1);
                Wait(() => !worker.isWorkerScary(), 3f);
                Wait(() => !succubus.isVisible(), 5f);
                Assert.Equal(0, Base("succubus_path").currentCount);
            }
        }

        [Fact]
        public void ScorpionAndWitchFreezeAWorkerInIceForTheirTimeAndTheWitchDiesInTheMorning()
        {
            using (var play = StartLevel())
            {
                // Working the bridge opens the scorpion's way. Once it is west of x = 9, a worker
                // sent to the berry bush is frozen with no target, a 15-second freeze_timer and an
                // object named ice in the scene, and it thaws within 16 seconds.
                Send(play, Uni("bridge"));
                EnemyScorpion scorpion = Appears<EnemyScorpion>();
                Wait(() => scorpion.transform.position.x < 9f);
                CWorker worker = Send(play, Uni("berry_bush"));
                Wait(() => worker.GetComponent<WorkerIceBlock>());
                Assert.Null(worker.getTarget());
                Assert.Equal(15f, Get<float>(worker.GetComponent<WorkerIceBlock>(), "freeze_timer"));
                Assert.Contains(Object.FindObjectsOfType<CUniversalObject>(), o => o.Name == "ice");
                Wait(() => !worker.GetComponent<WorkerIceBlock>(), 16f);
                Wait(() => !worker.isWorkerScary(), 3f);

                // The witch comes at night and freezes the worker at the spring for 25 seconds. At
                // daybreak she vanishes within 10 seconds, last seen at x = -10.
                EnemyWitch witch = Appears<EnemyWitch>();
                Assert.False(CLevelTiming.Instance.DayOrNight);
                worker = Send(play, Uni("spring"));
                Wait(() => worker.GetComponent<WorkerIceBlock>());
                Assert.Equal(25f, Get<float>(worker.GetComponent<WorkerIceBlock>(), "freeze_timer"));
                Wait(() => CLevelTiming.Instance.DayOrNight);
                Wait(() => !witch.isVisible(), 10f);
                Assert.Equal(-10f, witch.transform.position.x, 1);
            }
        }

        [Fact]
        public void DarknessFallsAtTheEndOfTheDayAndLiftsAtTheEndOfTheNight()
        {
            using (var play = StartLevel())
            {
                CLevelTiming timing = CLevelTiming.Instance;
                // 3.5 seconds into the night the darkness tint is (0.625, 0.625, 1, 1) and
                // night_image is fully opaque. 3.5 seconds into the day the tint is white and the
                // image transparent again, so each fade finishes within that time.
                Wait(() => !timing.DayOrNight);
                play.Run(3.5f);
                Assert.Equal(new Color(0.625f, 0.625f, 1f, 1f), timing.darkness.color);
                Assert.Equal(1f, timing.night_image.color.a);
                Wait(() => timing.DayOrNight);
                play.Run(3.5f);
                Assert.Equal(Color.white, timing.darkness.color);
                Assert.Equal(0f, timing.night_image.color.a);
            }
        }

        [Fact]
        public void AClickSendsTheWarriorTheEnemyCallsForWhoKillsItTheKillIsCountedAndTheRoadIsFree()
        {
            using (var play = StartLevel())
            {
                // The goblin calls for the dog. Clicking it costs 5 food at once, sets the dog's
                // fangs on it and leaves the hero without a target.
                CWorker dog = BuildKennel(play), hero = Unit(E_PEOPLE_TYPE.E_HERO);
                FightingWeapon fangs = dog.GetComponent<FightingWeapon>();
                EnemyGoblin goblin = Appears<EnemyGoblin>();
                int food = Stock(Food);
                Play.Click(goblin);
                Assert.Equal(food - 5, Stock(Food));
                Assert.Same(goblin, fangs.target_enemy);
                Assert.Null(hero.GetComponent<FightingWeapon>().target_enemy);
                Wait(() => fangs.active);
                Wait(() => !goblin.isAlive());
                Wait(() => !goblin.isVisible());
                // Once the goblin is dead and gone, the dog drops its target, and a worker can
                // take the gold mine to stage 2.
                Assert.Null(fangs.target_enemy);
                CUniversalObject mine = Uni("gold_mine");
                Send(play, mine);
                Wait(() => mine.config.current_stage == 2);

                // The shroom calls for the hero instead. Its kill adds one shroom artifact at
                // once, while the award is polled for up to 2 seconds.
                EnemyShroom shroom = Appears<EnemyShroom>();
                Play.Click(shroom);
                Assert.Same(shroom, hero.GetComponent<FightingWeapon>().target_enemy);
                Wait(() => !shroom.isAlive());
                Assert.Equal(1, Stock(Art("shroom")));
                Wait(() => Award("shroom") == 1, 2f);
                Play.Clean();
            }
        }

        [Fact]
        public void EnemiesSpoilWhatIsAtTheEndOfTheirPath()
        {
            using (var play = StartLevel())
            {
                CUniversalObject field = Uni("food_field"), sawmill = Uni("sawmill");
                // The boar sends the food field from stage 1 to its dust stage, and a worker sent
                // there moves it on to cooldown.
                Appears<EnemyBoar>();
                Wait(() => field.config.current_stage != 1);
                Assert.Equal("dust", field.config.getCurrentStage().StageName);
                Send(play, field);
                Wait(() => field.config.getCurrentStage().StageName == "cooldown");

                Appears<EnemyGoblinWoodcutter>();
                // While the goblin woodcutter is at the sawmill, the red marker shows, the
                // collider is off so the sawmill cannot be clicked, and it stays at stage 1.
                GameObject red = sawmill.transform.Find("marker_red").gameObject;
                Wait(() => red.activeSelf);
                int wood = Stock(Wood);
                Assert.False(sawmill.GetComponent<Collider2D>().enabled);
                Assert.Equal(1, sawmill.config.current_stage);
                // Within 11 seconds the sawmill reaches stage 2 with finished_stage_count 1 but no
                // wood added. It then returns to stage 1 and becomes clickable, and the marker
                // comes back within 20 seconds.
                Wait(() => sawmill.config.current_stage == 2, 11f);
                Assert.False(red.activeSelf);
                Assert.Equal(new[] { 1, wood }, new[] { sawmill.finished_stage_count, Stock(Wood) });
                Wait(() => sawmill.config.current_stage == 1, 11f);
                Assert.True(sawmill.GetComponent<Collider2D>().enabled);
                Wait(() => red.activeSelf, 20f);

                Appears<EnemyShroom>();
                play.Run(1f);
                // A worker sent to the gold mine while a shroom is about slows to a speed of
                // exactly 2.
                CWorker worker = Send(play, Uni("gold_mine"));
                Wait(() => worker.speed < 4f, 10f);
                Assert.Equal(2f, worker.speed);
                Play.Clean();
            }
        }

        [Fact]
        public void TheDogSitsGuardsWhereSentAndFightsWhatComesByTheUnicornScaresTillFedThrice()
        {
            using (var play = StartLevel())
            {
                var dog = (Dog)BuildKennel(play);
                // A click on the dog followed by OnMouseExit sets SIT_DOWN and shows its marker.
                Play.Click(dog);
                dog.SendMessage("OnMouseExit");
                Assert.Equal(Dog.DOG_COMMAND.SIT_DOWN, dog.current_command);
                Assert.True(dog.canvas_marker.activeSelf);
                // protect_button is pressed, then a simulated click at the screen point of world
                // (6, 5) chooses where the dog guards, and the dog is expected exactly there.
                dog.canvas_marker.GetComponentsInChildren<SimpleButton>().First(b => b.name == "protect_button").OnPointerDown(null);
                Host.MousePosition(Camera.main.WorldToScreenPoint(new Vector3(6f, 5f)));
                Host.MouseButton(0, true);
                Host.Frame();
                Host.MouseButton(0, false);
                Wait(() => dog.current_command == Dog.DOG_COMMAND.PROTECT);
                Assert.Equal(new Vector2(6f, 5f), (Vector2)dog.transform.position);

                Send(play, Uni("bridge"));
                CEnemy fought = null;
                // An enemy brought by the bridge becomes the dog's target. Its kill adds one to
                // the stock keyed by that enemy's sprite, clears the command to NONE, and the dog
                // goes home.
                Wait(() => (fought = dog.GetComponent<FightingWeapon>().target_enemy) != null);
                Wait(() => !fought.isAlive());
                Assert.Equal(1, Stock(fought.GetComponent<SpriteRenderer>().sprite));
                Assert.Equal(Dog.DOG_COMMAND.NONE, dog.current_command);
                Wait(() => dog.isInHome());

                CUniversalObject food = Uni("unicorn_food"), herbs = Uni("herb_patch");
                CWorker worker = Send(play, herbs);
                // A worker at the herb patch panics. Each of three meals waits for the food's
                // ready_stage and its return to stage 1, within 20 seconds.
                Wait(() => Panics(worker));
                for (int meal = 1; meal <= 3; meal++)
                {
                    Send(play, food);
                    Wait(() => food.config.getCurrentStage().StageName == "ready_stage");
                    Wait(() => food.config.current_stage == 1, 20f);
                }
                // After the third meal the unicorn's FightingWeapon is enabled and the food's
                // collider is off, and a worker can then take the herbs to stage 2.
                Assert.True(Unit(E_PEOPLE_TYPE.E_UNICORN).GetComponent<FightingWeapon>().enabled);
                Assert.False(food.GetComponent<Collider2D>().enabled);
                worker = Send(play, herbs);
                Wait(() => herbs.config.current_stage == 2);
                Play.Clean();
            }
        }

        [Fact]
        public void TheWoodcutterLeavesASawmillWithNothingToTakeAsItFoundIt()
        {
            using (var play = StartLevel())
            {
                CUniversalObject sawmill = Uni("sawmill");
                // The sawmill is already at stage 2 when the woodcutter comes. It leaves within 10
                // seconds with the stage, hidden marker and enabled collider as they were.
                Send(play, sawmill);
                Wait(() => sawmill.config.current_stage == 2);
                EnemyGoblinWoodcutter woodcutter = Appears<EnemyGoblinWoodcutter>();
                Wait(() => !woodcutter.isVisible(), 10f);
                Assert.Equal(2, sawmill.config.current_stage);
                Assert.False(sawmill.transform.Find("marker_red").gameObject.activeSelf);
                Assert.True(sawmill.GetComponent<Collider2D>().enabled);
                Play.Clean();
            }
        }

        [Fact]
        public void AnImmuneEnemyIgnoresHitsAndWarriorsAndOnlyTheAltarKillsWhatItMay()
        {
            using (var play = StartLevel())
            {
                EnemySkeleton skeleton = Appears<EnemySkeleton>();
                // One hit brings current_HP to 2. Under ABSOLUTE immunity a hit changes nothing, a
                // click assigns the hero no target, and killAll leaves the skeleton alive.
                skeleton.HitEnemy(1f);
                Assert.Equal(2f, skeleton.current_HP);
                skeleton.immune_type = IMMUNE_TYPE.ABSOLUTE;
                skeleton.HitEnemy(1f);
                Assert.Equal(2f, skeleton.current_HP);
                Play.Click(skeleton);
                Assert.Null(Unit(E_PEOPLE_TYPE.E_HERO).GetComponent<FightingWeapon>().target_enemy);
                CEnemyController.Instance.killAll();
                Assert.True(skeleton.isAlive());
                // Under ONLY_ALTAR_SPELL the same killAll call kills it.
                skeleton.immune_type = IMMUNE_TYPE.ONLY_ALTAR_SPELL;
                CEnemyController.Instance.killAll();
                Assert.False(skeleton.isAlive());
            }
        }

        // Level_4: the knights on four roads round the castle (Gold west by the fields, Red east by the fire places, Green
        // north-west by the mill, Black north-east by the lumber camp and the tree), a mummy on the far north road to the house;
        // two mercenaries, the hero and his wife. It opens with a dialog.
        static Play StartKnights()
        {
            // Level_4 opens its dialog on the first frame with Time.timeScale at 0. Talk closes
            // the dialog before the test goes on.
            var play = new Play("Level_4");
            Host.Frame();
            GameObject panel = Level.GetComponent<CDialog>().dialog_panel;
            Assert.True(panel.activeSelf);
            Assert.Equal(0f, Time.timeScale);
            Talk(panel);
            return play;
        }

        static void Talk(GameObject panel)
        {
            // Each pass presses the mouse for one frame and releases it for the next. Up to 10
            // passes run, stopping as soon as the panel hides, and the panel must be hidden
            // afterwards.
            for (int i = 0; i < 10 && panel.activeSelf; i++)
            {
                Host.MouseButton(0, true);
                Host.Frame();
                Host.MouseButton(0, false);
                Host.Frame();
            }
            Assert.False(panel.activeSelf);
        }

        /// <summary>
        /// The boss's current_stage is read by name through Get.
        /// </summary>
        static int Stage(EnemyBoss boss) { return Get<int>(boss, "current_stage"); }
        static FightingWeapon Weapon(CWorker w) { return w.GetComponent<FightingWeapon>(); }

        /// <summary>
        /// Each click on the boss hires one mercenary. The boss's stage reaches 2 once they have
        /// paid, after which no mercenary keeps a target.
        /// </summary>
        static void PayWithMercenaries(EnemyBoss boss, int mercenaries = 2)
        {
            for (int i = 0; i < mercenaries; i++)
                Play.Click(boss);
            Wait(() => Stage(boss) == 2);
            Assert.All(CUnitController.Instance.getAllWarkersByType(E_PEOPLE_TYPE.E_MERCENARY), m => Assert.Null(Weapon(m).target_enemy));
        }

        static void Strike(EnemyBoss boss, CWorker fighter)
        {
            // Waits until the fighter is free and the boss is walking, since the click must assign
            // that fighter at once. It then waits for the attack to start and for it to end within
            // 8 seconds.
            Wait(() => fighter.isFreeState() && boss.isMoving);
            Play.Click(boss);
            Assert.Same(boss, Weapon(fighter).target_enemy);
            Wait(() => Weapon(fighter).active);
            Wait(() => !Weapon(fighter).active, 8f);
        }

        [Fact]
        public void AKnightIsPaidOffByMercenariesThenStruckByTheHeroOrTheWifeTheRedKnightsFallEndsTheTaleAndTheMinesGoldBuildsTheChapel()
        {
            using (StartKnights())
            {
                EnemyGoldKnight gold = Appears<EnemyGoldKnight>();
                Play.Click(gold);
                // A single click sets exactly one mercenary on the gold knight. Paying both leaves
                // 60 - 8 gold.
                Assert.Single(CUnitController.Instance.getAllWarkersByType(E_PEOPLE_TYPE.E_MERCENARY), m => Weapon(m).target_enemy == gold);
                PayWithMercenaries(gold);
                Assert.Equal(60 - 8, Stock(Gold));
                CWorker hero = Unit(E_PEOPLE_TYPE.E_HERO);
                // Each hero strike uses a sword, leaving 2 after the first and 1 after the second.
                // The gold_knight artifact stays 0 until the second strike completes its
                // objective.
                Strike(gold, hero);
                Assert.Equal(2, Stock(Art("sword")));
                Assert.Equal(0, Stock(Art("gold_knight")));
                Strike(gold, hero);
                Assert.Equal(1, Stock(Art("sword")));
                Assert.True(Level.objectivesController.isObjectiveComplete(Art("gold_knight")));
                Wait(() => !gold.gameObject.activeSelf, 10f);

                EnemyRedKnight red = Appears<EnemyRedKnight>();
                PayWithMercenaries(red);
                // The wife's strike on the red knight uses holy water and gives the red_knight
                // artifact. The knights_end_1 dialog opens within 6 seconds, and closing it sets
                // time scale back to 1.
                Strike(red, Unit(E_PEOPLE_TYPE.E_WIFE));
                Assert.Equal(0, Stock(Art("holy_water")));
                Assert.Equal(1, Stock(Art("red_knight")));
                GameObject panel = Level.GetComponent<CDialog>().dialog_panel;
                Wait(() => panel.activeSelf, 6f);
                Assert.Contains(panel.GetComponentsInChildren<Text>(), t => t.text == TextReplaceController.getTextByKey("knights_end_1"));
                Talk(panel);
                Assert.Equal(1f, Time.timeScale);

                CUniversalObject mine = Uni("gold_mine"), chapel = Uni("chapel");
                // Each poll picks the chapel once gold reaches 100 or the chapel is working, and
                // the mine otherwise. It clicks the pick only when its marker state is 0 and it is
                // idle, and stops when the level result shows, within 300 seconds.
                Wait(() =>
                {
                    CUniversalObject next = Stock(Gold) >= 100 || chapel.is_working_now ? chapel : mine;
                    if (next.getVMarkerState() == 0 && !next.is_working_now)
                        Play.Click(next);
                    return Level.level_result.gameObject.activeSelf;
                }, 300f);
                Play.Clean();
            }
        }

        [Fact]
        public void KnightsClickedInTurnWhileTheyWalkStillTakeMercenaries()
        {
            using (StartKnights())
            {
                EnemyGoldKnight gold = Appears<EnemyGoldKnight>();
                EnemyRedKnight red = Appears<EnemyRedKnight>();
                // Both knights walk at once. Two clicks on each before either stage is paid still
                // let both be paid off in turn.
                Assert.True(gold.isMoving && red.isMoving);
                Play.Click(gold);
                Play.Click(gold);
                Play.Click(red);
                Play.Click(red);
                PayWithMercenaries(gold);
                PayWithMercenaries(red);
            }
        }

        static UpgradeBuilding Upgrader(string name) { return Uni(name).GetComponent<UpgradeBuilding>(); }

        [Fact]
        public void KnightsAndTheMummySpoilWhatIsAtTheEndOfTheirRoad()
        {
            using (var play = StartKnights())
            {
                var fields = Level.getUniObjects("food_field");
                var fires = Level.getUniObjects("firerain");
                // Fields turn to dust and every fire place goes active. For 10 seconds mana stock
                // does not change and the fires stay active.
                Wait(() => fields.Any(f => f.config.getCurrentStage().StageName == "dust"));
                Wait(() => fires.All(f => f.config.getCurrentStage().StageName == "active"));
                int mana = Stock(Mana);
                play.Run(10f, 0.05f);
                Assert.Equal(mana, Stock(Mana));
                Assert.All(fires, f => Assert.Equal("active", f.config.getCurrentStage().StageName));

                EnemyMummy mummy = Appears<EnemyMummy>();
                CUniversalObject taken = null;
                // The mummy occupies an object, found by its occupy stage. The object's title
                // becomes captured_by_mummy, the mummy moves to z = 1000 and is not free.
                Wait(() => (taken = Level.objects_list.FirstOrDefault(o => o.config.getCurrentStage() != null && o.config.getCurrentStage().StageName == "occupy")) != null);
                Assert.Equal(1000f, mummy.transform.position.z);
                Assert.False(mummy.isFreedom());
                Assert.Equal("captured_by_mummy", taken.NameTitle);
                // Working the occupied object moves it to its build stage and adds the mummy
                // artifact.
                Send(play, taken);
                Wait(() => taken.config.getCurrentStage().StageName == "build");
                Assert.Equal(1, Stock(Art("mummy")));

                Appears<EnemyGreenKnight>();
                // The green knight takes the mill's Upgrade to -1. The black knight spoils one of
                // the lumber camp, the house or the tree.
                Wait(() => Upgrader("mill").Upgrade == -1);
                Appears<EnemyBlackKnight>();
                Wait(() => Upgrader("lumbercamp").Upgrade == -1 || Upgrader("house").Upgrade == -1 || Uni("tree").config.current_stage == 2);
                Play.Clean();
            }
        }

        [Fact]
        public void ABuildingsButtonPutsAWorkerInsideForWoodAndBagsOfWoodBroughtThereAreTakenIn()
        {
            using (var play = StartKnights())
            {
                YankeeBuilding lumbercamp = Uni("lumbercamp").GetComponent<YankeeBuilding>();
                BuildingsTests.Build(play, "lumbercamp");
                // After the lumber camp is built, its button puts a worker into workplace 0, where
                // it is hidden.
                Play.Find<Button>("lumbercamp_button").onClick.Invoke();
                CWorker carrier = Send(play, Uni("tree"));
                play.Until(() => lumbercamp.workplaces[0].worker && !lumbercamp.workplaces[0].worker.isVisible());
                // A carrier sent to the tree heads for the camp's helper_object and empties its
                // wood bag there while staying visible.
                play.Until(() => carrier.getTarget() == lumbercamp.helper_object);
                play.Until(() => !carrier.bagContainsKey(Wood));
                Assert.True(carrier.isVisible());
                var gains = new List<int>();
                int wood = Stock(Wood);
                float end = Time.time + 10.5f;
                // Every change in wood stock during 10.5 seconds is recorded. The expected gains
                // of 20 and 20 mean the camp takes in wood twice in that span.
                play.Until(() =>
                {
                    if (Stock(Wood) != wood)
                        gains.Add(Stock(Wood) - wood);
                    wood = Stock(Wood);
                    return Time.time > end;
                }, 11f);
                Assert.Equal(new[] { 20, 20 }, gains);
                Play.Clean();
            }
        }

        [Fact]
        public void ABossStageNeedsItsPriceAndWhatWasPaidStays()
        {
            using (var play = StartKnights())
            {
                EnemyGoldKnight gold = Appears<EnemyGoldKnight>();
                // Fifty-five gold is taken up front, so two clicks spend the rest. Stock falls to
                // 0, the stage stays 1 with 5 recorded in NeedStepByStep, and no mercenary is
                // sent, even after another click.
                Level.EnoughAndConsiderPrice(Res(Gold, 55));
                Play.Click(gold);
                Play.Click(gold);
                Wait(() => Stock(Gold) == 0);
                Wait(() => gold.isMoving);
                Assert.Equal(1, Stage(gold));
                Assert.Equal(5f, gold.GetComponent<NeedStepByStep>().current_count);
                Assert.All(CUnitController.Instance.getAllWarkersByType(E_PEOPLE_TYPE.E_MERCENARY), m => Assert.Null(Weapon(m).target_enemy));
                Play.Click(gold);
                Assert.All(CUnitController.Instance.getAllWarkersByType(E_PEOPLE_TYPE.E_MERCENARY), m => Assert.Null(Weapon(m).target_enemy));

                // With 10 gold added, the 3 still owed complete the 8 the stage needs, counting
                // the 5 already paid, so 7 gold are left.
                Level.AddResource(Res(Gold, 10));
                PayWithMercenaries(gold);
                Assert.Equal(7, Stock(Gold));
                // With all 3 swords taken, clicking the walking knight gives the free hero no
                // target.
                Level.EnoughAndConsiderPrice(Res(Art("sword"), 3));
                Wait(() => Unit(E_PEOPLE_TYPE.E_HERO).isFreeState() && gold.isMoving);
                Play.Click(gold);
                Assert.Null(Weapon(Unit(E_PEOPLE_TYPE.E_HERO)).target_enemy);
            }
        }

        [Fact]
        public void AMercenaryStillOnItsWayWhenThePriceRunsOutKeepsItsPlaceAndTheOtherIsHiredAgain()
        {
            using (StartKnights())
            {
                EnemyGoldKnight gold = Appears<EnemyGoldKnight>();
                // Leaving 1 gold hires the first mercenary on the first click. The next click,
                // made while it fights, takes that mercenary off the knight but sets the other one
                // on it.
                Level.EnoughAndConsiderPrice(Res(Gold, 59));
                Play.Click(gold);
                CWorker first = CUnitController.Instance.getAllWarkersByType(E_PEOPLE_TYPE.E_MERCENARY).Single(m => Weapon(m).target_enemy == gold);
                Wait(() => Weapon(first).active);
                Play.Click(gold);
                Wait(() => Weapon(first).target_enemy == null);
                Assert.All(CUnitController.Instance.getAllWarkersByType(E_PEOPLE_TYPE.E_MERCENARY), m => Assert.Equal(m != first, Weapon(m).target_enemy == gold));
                // After 10 more gold, two clicks set both mercenaries on the gold knight.
                Level.AddResource(Res(Gold, 10));
                Play.Click(gold);
                Play.Click(gold);
                Assert.All(CUnitController.Instance.getAllWarkersByType(E_PEOPLE_TYPE.E_MERCENARY), m => Assert.Same(gold, Weapon(m).target_enemy));
                Play.Clean();
            }
        }

        [Fact]
        public void TheGreenKnightFallsAfterItsFirstStageTheBlackOneTurnsImmuneAfterItsSecond()
        {
            using (var play = StartKnights())
            {
                EnemyGreenKnight green = Appears<EnemyGreenKnight>();
                // One mercenary pays the green knight's first stage, which gives its artifact, and
                // the knight leaves within 10 seconds.
                PayWithMercenaries(green, 1);
                Assert.Equal(1, Stock(Art("green_knight")));
                Wait(() => !green.gameObject.activeSelf, 10f);

                EnemyBlackKnight black = Appears<EnemyBlackKnight>();
                // After one mercenary and a hero strike, the black knight is at stage 3 and
                // targeted, and it is open only to ONLY_ALTAR_SPELL. A click then assigns the hero
                // nothing, while killAll kills it and gives the black_knight artifact.
                PayWithMercenaries(black, 1);
                Strike(black, Unit(E_PEOPLE_TYPE.E_HERO));
                Assert.Equal(3, Stage(black));
                Assert.Equal(IMMUNE_TYPE.ONLY_ALTAR_SPELL, black.immune_type);
                Assert.True(black.isTargetSetted());
                Wait(() => Unit(E_PEOPLE_TYPE.E_HERO).isFreeState());
                Play.Click(black);
                Assert.Null(Weapon(Unit(E_PEOPLE_TYPE.E_HERO)).target_enemy);
                CEnemyController.Instance.killAll();
                Assert.Equal(1, Stock(Art("black_knight")));
            }
        }
    }
}
