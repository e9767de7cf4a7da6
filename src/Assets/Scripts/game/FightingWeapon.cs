/*
 * Gives a worker melee combat: picking an enemy to chase, starting a fight on contact, hitting at
 * a fixed interval and ending the fight. addTargetEnemy sets target_enemy and sends the worker
 * running. contactWithEnemy then starts the fight when the worker touches that enemy, or adopts an
 * untargeted enemy it bumps into. While active, the fight coroutine hits every attack_speed
 * seconds. stopFight is where active and target_enemy are cleared, and it either releases the
 * enemy or credits award progress.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace game
{
    public class FightingWeapon : MonoBehaviour
    {
        public bool auto_target = false;

        public bool active { get; private set; }

        /// <summary>
        /// Health taken from the enemy per hit. attack_speed is the number of seconds between hits,
        /// so 0.5 damage every 1.0 s makes 0.5 per second.
        /// </summary>
        public float damage = 0.5f;
        public float attack_speed = 1.0f;
        public float max_HP = 100;
        public AudioClip go_to_attack;

        private float current_HP;
        private CWorker worker;
        private Coroutine fight_coroutine;
        public CEnemy target_enemy { get; private set; }

        private void Awake() {
            worker = gameObject.GetComponent<CWorker>();
            current_HP = max_HP;
            target_enemy = null;
			active = false;
        }

		private void Start() {
            // auto_target is read on each half-second tick; once it is false the search loop ends
            // and is not restarted.
            StartCoroutine(autoSearch());

            SuperMercenary sm = FindObjectOfType<SuperMercenary>();
            if (sm) {
                sm.upgradeWarriorPower(worker);
            }
        }

        /// <summary>
        /// Refuses while fighting, or when the enemy is not free, is unreachable or is already the
        /// target. With need_free_state it also refuses when the worker is busy. On success it
        /// marks the enemy targeted and sends the worker running to it.
        /// </summary>
        public bool addTargetEnemy(CEnemy enemy, bool need_free_state = false) {
            if (!active && enemy.isFreedom() && enemyCanBeReached(enemy) && target_enemy != enemy) {

                if (need_free_state && !worker.isFreeState()) {
                    return false;
                }
                target_enemy = enemy;

                enemy.setTarget(true);

                worker.setStateTrigger(CWorker.ResetWorkingLayer);
                // The run trigger is skipped if the worker is already running to a fight, so that
                // animation is not restarted.
                if (!worker.getCurrentStateInfo().IsName("RunToFight")) {
                    worker.setStateTrigger(CWorker.trigerGoToFight);
                }

                worker.FollowTo(enemy);
                worker.goRun();
                worker.setVisible(true);

                int random_target_up = UnityEngine.Random.Range(0,2);
                if (worker.unit_type == E_PEOPLE_TYPE.E_HERO) {
                    worker.playSound(LevelSounds.Instance.hero_target2);
                } else if (go_to_attack) {
                    worker.playSound(go_to_attack);
                }

                return true;
            }
            return false;
        }

        public bool enemyCanBeReached(CEnemy enemy) {
            // A non-negative isRoadDanger result between the worker's home and either road point
            // beside the enemy makes the enemy unreachable.
            if (CWaypoins.Instance.isRoadDanger(worker.home_point, enemy.LastRoadPoint) >= 0 ||
                CWaypoins.Instance.isRoadDanger(worker.home_point, enemy.NextRoadPoint) >= 0) {
                return false;
            }
            return true;
        }

        IEnumerator autoSearch() {
            yield return new WaitForSeconds(1.5f);
            while (auto_target) {
                if (!target_enemy) {
                    CEnemy enemy = CEnemyController.Instance.getRandomAliveEnemy(worker.unit_type);
                    if (enemy) {
                        addTargetEnemy(enemy);
                    }
                }
                yield return new WaitForSeconds(0.5f);
            }
        }

        private void Update() {
            // An enemy that stops being free ends the chase or fight at once.
            if (target_enemy && !target_enemy.isFreedom()) {
                stopFight();
            }
        }

        public void contactWithEnemy(CEnemy enemy) {
            if (!enabled) {
                return;
            }

            if (!enemy) {
                return;
            }

            if (!active) {
                // Contacts are ignored while the Fight state still plays. A worker with no target
                // and nothing else to follow adopts a bumped enemy that its unit type has not
                // targeted and is allowed to fight.
                if (!worker.getCurrentStateInfo().IsName("Fight")) {
                    if (enemy == target_enemy) {
                        startFight(target_enemy);
                    }
                    else if (target_enemy == null &&
                        !enemy.isTargetSetted(worker.unit_type) &&
                        enemy.checkWarriorType(worker.unit_type) &&
                        worker.getTarget() == null) {
                        addTargetEnemy(enemy);
                    }
                }
            }
        }

        private void startFight(CEnemy enemy) {
            active = true;
            worker.pauseMove();
            worker.nextDirection(enemy.transform.position, false);
            worker.setStateTrigger(CWorker.trigerFight);
            enemy.startFight(worker);
            // An earlier fight loop is stopped, so only one loop hits at a time.
            if (fight_coroutine != null) {
                StopCoroutine(fight_coroutine);
            }
            fight_coroutine = StartCoroutine(fight(enemy));
        }

        public void stopFight(string next_trigger = "StopFight") {
            if (target_enemy == null) {
                return;
            }

            if (fight_coroutine != null) {
                StopCoroutine(fight_coroutine);
            }
            fight_coroutine = null;

            if (active) {
                // The trigger is sent only if a fight had started; a worker still running to its
                // target is simply freed.
                worker.setStateTrigger(Animator.StringToHash(next_trigger));
            }

            active = false;
            worker.FreeMe();

            // An enemy that is still free is released from the fight. One that is no longer free
            // counts toward this worker type's awards.
            if (target_enemy.isFreedom()) {
                target_enemy.stopFight(worker);
            } else {
                target_enemy.addAwardsProgress(worker.unit_type);
            }

            target_enemy = null;
        }

        IEnumerator fight(CEnemy enemy) {
            if (!enemy) {
                yield break;
            }

            while (active) {
                // The first hit lands one attack_speed after contact. Hits are skipped on an enemy
                // that is no longer free.
                yield return new WaitForSeconds(attack_speed);
                if (enemy.isFreedom()) {
                    enemy.HitEnemy(damage);
                }
            }
            stopFight();
        }


    }
}
