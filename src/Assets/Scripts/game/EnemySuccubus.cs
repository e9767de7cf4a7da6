/*
 * Drives a succubus that charms workers in its radar zone, pauses with each one, then leads all of
 * them back to its first move position and dies there. aggro_pause_enable gates charming. A charm
 * sets it and starts a timer of aggro_pause_timer plus the bonus pause, after which goToBase
 * clears the flag and walks the succubus home with the captives falling in behind. If nobody is
 * charmed while DayOrNight is false, the succubus heads home alone. Death stops both coroutines,
 * frees every captive and returns the enemy to the controller after three seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace game
{
    public class EnemySuccubus : CEnemy
    {
        private bool aggro_pause_enable;
        public float aggro_pause_timer = 3.0f;
        public AudioClip inlove_sound;

        private bool go_to_base;
        private List<CWorker> workers;

        private Coroutine go_base_cor;
        private Coroutine inlove_cor;

        private void Start() {
            base.Start();
            workers = new List<CWorker>();
        }

        protected override void scary() {
            if (!aggro_pause_enable) {
                // Only the first worker that accepts capture is charmed per call, and the return
                // below skips the check for going home.
                List<CWorker> friends = CUnitController.Instance.getWorkersInZone(radar_zone.bounds);

                foreach (CWorker worker in friends){
                    if (worker.takeCaptiveMe(this)) {
                        CSoundManager.StartSound(this, audioSource, inlove_sound);
                        // A new charm cancels an earlier walk home. The captives gathered so far
                        // are paused again and wait for the next timer.
                        if (go_base_cor != null) {
                            StopCoroutine(go_base_cor);
                            go_base_cor = null;
                        }
                        workers.ForEach(w => w.pauseMove());
                        workers.Add(worker);
                        aggro_pause_enable = true;
                        // Example: with the default 3 s and a bonus of 2 s, goToBase starts 5 s
                        // after the charm, unless the succubus died in the meantime.
                        inlove_cor = StartCoroutine(CommonIncludes.doAfterSeconds(aggro_pause_timer + CInGameBonus.succubus_pause, ()=> {
                            if (isAlive()) {
                                go_base_cor = StartCoroutine(goToBase());
                            }
                            inlove_cor = null;
                        }));

                        pauseMove();
                        StateMashine.SetTrigger(trigerFight);
                        nextDirection(worker.transform.position);
                        worker.nextDirection(transform.position);
                        worker.setEffectByName("inlove_particle", true);
                        return;
                    }
                }

                // The flag is set after the coroutine starts, so it stays true. goToBase clears it
                // on its first step, before its first yield.
                if (!go_to_base &&  !CLevelTiming.Instance.DayOrNight) {
                    go_base_cor = StartCoroutine(goToBase());
                    aggro_pause_enable = true;
                }
            }
        }

        protected override IEnumerator destroyEnemy() {
            showEffect(transform.position);
            addAwardsProgress(E_PEOPLE_TYPE.E_WIFE);

            current_HP = -1;
            // With go_to_base cleared, followMe no longer moves captives that a stopped walk home
            // had already picked.
            go_to_base = false;
            aggro_pause_enable = false;
            pauseMove();
            if (go_base_cor != null) {
                StopCoroutine(go_base_cor);
                go_base_cor = null;
            }
            if (inlove_cor != null) {
                StopCoroutine(inlove_cor);
                inlove_cor = null;
            }

            for (int i = 0; i < workers.Count; i++) {
                workers[i].setEffectByName("inlove_particle", false);
                workers[i].liberateMe();
            }
            
            if (always_visible_marker)
                always_visible_marker.SetActive(false);

            workers.Clear();

            yield return new WaitForSeconds(3.0f);
            StateMashine.SetTrigger(trigerStop);
            setVisible(false);
            CEnemyController.Instance.destroyEnemy(this);

			yield break;
		}

        public override void addAwardsProgress(E_PEOPLE_TYPE war_type) {
            if (war_type == E_PEOPLE_TYPE.E_WIFE) {
                CInGameAwards.Instance.addProgress("succubus", 1);
            }
        }

        IEnumerator goToBase() {
            aggro_pause_enable = false;
            go_to_base = true;
            pauseMove(false);
            StateMashine.SetTrigger(trigerGo);
            moveTo(movePositions[0]);

            for (int i = 0; i < workers.Count; i++) {
                workers[i].setEffectByName("inlove_particle", false);
                // Each captive leaves only once the one ahead of it (the succubus, for the first)
                // is at least 1 unit away, so they walk out in single file instead of stacking on
                // one spot.
                yield return new WaitWhile(()=> Vector3.Distance(transform.position, workers[i].transform.position) < 1.0f);
                if (i > 0) {
                    yield return new WaitWhile(()=>Vector3.Distance(workers[i-1].transform.position, workers[i].transform.position) < 1.0f);
                }
                followMe(workers[i]);
            }
            yield break;
        }

        private void followMe(CWorker worker) {
            if (!go_to_base)
                return;

            worker.SetWorkAnimation("captive");
            worker.resetSpeed(speed);
            worker.moveTo(movePositions[0]);
        }

        /// <summary>
        /// Arriving while heading home counts as a death. Otherwise the base movement runs, or with
        /// custom movement a new random free waypoint is picked.
        /// </summary>
        protected override void Arrived() {
            if (go_to_base) {
                StateMashine.SetTrigger(trigerDead);
                StartCoroutine(destroyEnemy());
            } else if (!custom_enemy_move) {
                base.Arrived();
            } else {
                int point = CWaypoins.Instance.getRandomFreePoint();
                moveTo(point);
            }
        }


        protected override bool enableCustomMove() {
            moveTo(CWaypoins.Instance.getRandomFreePoint());
            return true;
        }
    }
}
