/*
 * Plays Level_7 and Level_8 and watches the bosses from outside. It reads stage numbers and stage
 * names of level objects found by name, worker components, animator states and positions compared
 * in x and y within 0.01. Each test starts half a second into its level. Most waits go through
 * play.Until, several of them with a time limit, so a late event fails the test. Workers are sent
 * by clicking an object and polling until Worker returns one for it.
 */
using System.Linq;
using game;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
namespace Tests
{
    // Level_7: the dragons fly between their places and attack their zones until their traps bring them down; the herald
    // flies its scripted events. Level_8: Anubis casts on his timers; stunned by the mirror, each strike costs him a life.
    public class DragonsTests : InLevel
    {
        /// <summary>
        /// Returns the first entry of Level.objects_list whose GameObject name equals goName. This
        /// differs from Uni, which the tests use with object names such as red_trap.
        /// </summary>
        static CUniversalObject Named(string goName) { return Level.objects_list.Find(o => o.name == goName); }
        /// <summary>
        /// The Vector3 arguments convert to Vector2, so z is ignored and only x and y must agree
        /// within 0.01.
        /// </summary>
        static bool Near(Vector3 a, Vector3 b) { return Vector2.Distance(a, b) < 0.01f; }
        /// <summary>
        /// Checks layer 0 of the first Animator among the dragon's children against a state name
        /// such as Damage or Fall.
        /// </summary>
        static bool InState(Component dragon, string state) { return dragon.GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(0).IsName(state); }

        [Fact]
        public void TheRedDragonWarnsThenFlamesThePillarInItsZoneAndFliesToItsNextPlace()
        {
            using (var play = new Play("Level_7"))
            {
                play.Run(0.5f);
                RedDragon red = Play.Find<RedDragon>();
                GameObject danger = GameObject.Find("red_zone_0").transform.Find("danger_zone").gameObject;
                CUniversalObject first = Named("firerain_6"), second = Named("firerain_7");
                // The danger_zone child of red_zone_0 showing is the warning. firerain_6 is still
                // at stage 1 when it appears, and it reaches stage 2 within 5 seconds, by which
                // time the zone is hidden again.
                play.Until(() => danger.activeSelf, 15f);
                Assert.Equal(1, first.config.current_stage);
                play.Until(() => first.config.current_stage == 2, 5f);
                Assert.False(danger.activeSelf);
                Assert.Equal(1, second.config.current_stage);
                // After flaming firerain_6 the red dragon flies to (-3, 3), and only after that
                // does firerain_7 move from stage 1 to 2.
                play.Until(() => Near(red.transform.position, new Vector3(-3f, 3f, 0f)), 15f);
                play.Until(() => second.config.current_stage == 2, 20f);
                Play.Clean();
            }
        }

        [Fact]
        public void GreenAndBlueFreezeTheWorkersInTheirZoneAndBlackBreaksTheBuildingInIts()
        {
            using (var play = new Play("Level_7"))
            {
                play.Run(0.5f);
                CUniversalObject field = Uni("food_field"), wood = Uni("wood");
                Play.Click(field);
                Play.Click(wood);
                CWorker farmer = null, woodcutter = null;
                // The assignments inside the condition keep the last worker found for each object,
                // and the wait stops only when both exist.
                play.Until(() => (farmer = Worker(field)) != null && (woodcutter = Worker(wood)) != null);
                Assert.Equal(0, Uni("mill").GetComponent<UpgradeBuilding>().Upgrade);
                // Freezing leaves the farmer with no target. Meanwhile the mill's Upgrade drops
                // from 0 to -1 while the house stays at 0, so only the building in black's zone
                // breaks.
                play.Until(() => farmer.GetComponent<WorkerIceBlock>() && woodcutter.GetComponent<WorkerIceBlock>(), 15f);
                Assert.Null(farmer.getTarget());
                Assert.Equal(-1, Uni("mill").GetComponent<UpgradeBuilding>().Upgrade);
                Assert.Equal(0, Uni("house").GetComponent<UpgradeBuilding>().Upgrade);
                // Sixteen more seconds thaw the farmer but not the woodcutter, so the two freezes
                // last different lengths of time.
                play.Run(16f);
                Assert.False(farmer.GetComponent<WorkerIceBlock>());
                Assert.True(woodcutter.GetComponent<WorkerIceBlock>());
                Play.Clean();
            }
        }

        [Fact]
        public void ADragonIsHurtWhileItsTrapIsWorkedAndFallsWhenTheWorkIsDone()
        {
            using (var play = new Play("Level_7"))
            {
                play.Run(0.5f);
                RedDragon red = Play.Find<RedDragon>();
                CUniversalObject trap = Uni("red_trap");
                Play.Click(trap);
                // While the red_trap is being worked, the dragon plays Damage and its Slider,
                // found even when inactive, is hidden.
                play.Until(() => InState(red, "Damage"));
                Assert.False(red.GetComponentInChildren<Slider>(true).gameObject.activeSelf);
                // When the trap's stage becomes -1, the dragon is at (-7, -6), and 0.1 seconds
                // later it is in Fall.
                play.Until(() => trap.config.current_stage == -1);
                Assert.True(Near(red.transform.position, new Vector3(-7f, -6f, 0f)));
                play.Run(0.1f);
                Assert.True(InState(red, "Fall"));
                // Twenty-five seconds after the fall, firerain_6 is at stage 1 again.
                play.Run(25f);
                Assert.Equal(1, Named("firerain_6").config.current_stage);
                Play.Clean();
            }
        }

        [Fact]
        public void TheHornSendsTheHeraldAlongItsScriptedFlight()
        {
            using (var play = new Play("Level_7"))
            {
                play.Run(0.5f);
                // The herald moves by its body child, and its roar child marks the pause in the
                // flight.
                Transform herald = GameObject.Find("herald").transform.Find("body");
                GameObject roar = herald.Find("roar").gameObject;
                Vector3 start = herald.position;
                // The horn's stage reaching -1 starts the flight. After 1.5 seconds the herald is
                // more than one unit right of its start but still left of x = -1.
                play.Until(() => Uni("horn").config.current_stage == -1);
                play.Run(1.5f);
                Assert.True(herald.position.x > start.x + 1f && herald.position.x < -1f);
                // The roar shows within 3 seconds with the herald at (0, -1). Once it hides, 3.5
                // more seconds bring the herald to (12, 10).
                play.Until(() => roar.activeSelf, 3f);
                Assert.True(Near(herald.position, new Vector3(0f, -1f, 0f)));
                play.Until(() => !roar.activeSelf, 3f);
                play.Run(3.5f);
                Assert.True(Near(herald.position, new Vector3(12f, 10f, 0f)));
                Play.Clean();
            }
        }

        [Fact]
        public void AnubisBurnsAColdPillarThenFreezesAWorkerOnHisTimers()
        {
            using (var play = new Play("Level_8"))
            {
                play.Run(0.5f);
                Anubis anubis = Play.Find<Anubis>();
                // A hidden slider marks the end of one of Anubis's timers. At the first one,
                // body_effects[0] is playing, and within 4 seconds exactly one firerain object is
                // in its active stage.
                play.Until(() => !anubis.slider.gameObject.activeSelf, 25f);
                Assert.True(anubis.body_effects[0].GetComponent<ParticleSystem>().isPlaying);
                play.Until(() => Level.getUniObjects("firerain").Count(f => f.config.getCurrentStage().StageName == "active") == 1, 4f);

                // The next timer ends within 35 seconds. A worker then sent to the quarry is
                // frozen within 4 seconds while contuse_worker_effect plays.
                play.Until(() => !anubis.slider.gameObject.activeSelf, 35f);
                CUniversalObject quarry = Uni("quarry");
                Play.Click(quarry);
                CWorker worker = null;
                play.Until(() => (worker = Worker(quarry)) != null);
                play.Until(() => worker.GetComponent<WorkerIceBlock>(), 4f);
                Assert.True(anubis.contuse_worker_effect.GetComponent<ParticleSystem>().isPlaying);
                Play.Clean();
            }
        }

        [Fact]
        public void OnlyAStunnedAnubisLosesALifeToAStrikeAndAtTheLastHisGateOpens()
        {
            using (var play = new Play("Level_8"))
            {
                play.Run(0.5f);
                Anubis anubis = Play.Find<Anubis>();
                CUniversalObject mirror = Uni("mirror"), anubisUni = Uni("anubis"), gate = Uni("gate");
                Transform lives = anubis.lives_holder.transform;
                // Clicking Anubis raises his shield, and three lives show under lives_holder.
                Play.Click(anubisUni);
                play.Until(() => anubis.shield.activeSelf);
                Assert.Equal(3, lives.Cast<Transform>().Count(l => l.gameObject.activeSelf));

                // Each pass waits for the mirror's charge stage and clicks it to stun Anubis,
                // checks that the gate's waypoint counts as danger, then strikes. left counts the
                // lives that must remain after the strike: 2, then 1, then 0.
                for (int left = 2; left >= 0; left--)
                {
                    play.Until(() => mirror.config.getCurrentStage().StageName == "charge");
                    Play.Click(mirror);
                    play.Until(() => anubis.IsContusion);
                    Assert.True(CWaypoins.Instance.getPoint(gate.place_pos).isDanger());
                    Play.Click(anubisUni);
                    play.Until(() => lives.Cast<Transform>().Count(l => l.gameObject.activeSelf) == left);
                }
                // After the third strike the gate is in its treasure stage and its waypoint is no
                // longer danger. Working the gate then takes its stage to -1.
                Assert.Equal("treasure", gate.config.getCurrentStage().StageName);
                Assert.False(CWaypoins.Instance.getPoint(gate.place_pos).isDanger());
                Play.Click(gate);
                play.Until(() => gate.config.current_stage == -1);
                Play.Clean();
            }
        }
    }
}
