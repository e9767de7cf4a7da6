/*
 * Drives a boar that walks to food fields and resets their crop. When it dies, it runs back to its
 * start point and is removed. Movement is custom: each arrival at a point calls Arrived, which
 * either starts work on the reached field or picks the next destination. go_to_base marks that the
 * boar is dead and on its way out. Only dogs can be sent at the boar or scared by it.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;

namespace game {
    public class EnemyBoar : CEnemy {
        /// <summary>
        /// Seconds the boar spends wrecking a field before moving on.
        /// </summary>
        public float work_timer = 5f;

        /// <summary>
        /// When set, the boar always goes to this object instead of a random food field.
        /// </summary>
        public CUniversalObject single_target_object;

        public UnityEvent DeathEvent;
        
        private CUniversalObject target_object;
        /// <summary>
        /// Set on death, so the next arrival removes the boar instead of searching for a field.
        /// </summary>
        private bool go_to_base;
        private float walk_speed, run_speed;

        private void Start() {
            base.Start();
            walk_speed = speed;
            // The dying run is three times walking speed; a speed of 2 gives a run speed of 6.
            run_speed = walk_speed * 3f;
        }

        protected override void Arrived() {
            if (!custom_enemy_move)
                base.Arrived();
            else {
                // Reaching a field starts work on it; reaching a random waypoint starts a new
                // search.
                if (target_object)
                    StartCoroutine(startWorking());
                else
                    goToTargetObject();
            }
        }

        protected override bool enableCustomMove() {
            goToTargetObject();
            return true;
        }

        private CUniversalObject searchTarget() {
            if (single_target_object != null)
                return single_target_object;
            
            List<CUniversalObject> objects_list = CLevelController.Instance.objects_list.FindAll(obj => obj.Name == "food_field");
            // The field just worked is excluded, so the boar moves to a different one.
            objects_list.RemoveAll(obj => obj == target_object);
            // Fields reached through a road point that isRoadDanger marks with a non-negative
            // result are skipped.
            objects_list.RemoveAll(obj => CWaypoins.Instance.isRoadDanger(LastRoadPoint, obj.place_pos) >= 0);
            // Only fields with config.current_stage of 1 or less are picked.
            objects_list.RemoveAll(obj => obj.config.current_stage > 1);

            return objects_list.Count > 0 ? objects_list[Random.Range(0, objects_list.Count)] : null;
        }

        private void goToTargetObject() {
            if (go_to_base) {
                // Reaching movePositions[0] after death removes the boar and restores its walk
                // speed.
                go_to_base = false;
                StartCoroutine(destroyEnemy());
                resetSpeed(walk_speed);
            } else {
                target_object = searchTarget();
                if (target_object) {
                    go_to_base = false;
                    setVisible(true);
                    pauseMove(false);
                    moveTo(target_object.getPlacePos(), target_object.getFirstOffset());
                }
                else {
                    // With no field available, the boar wanders to a random free waypoint, and on
                    // arrival it searches again.
                    int p = CWaypoins.Instance.getRandomFreePoint();
                    moveTo(p);
                }
            }
        }

        private IEnumerator startWorking() {
            // If the field is no longer active, or a worker is busy on it, the boar looks for
            // another target.
            if (target_object.config.getCurrentStage().StageName != "active" || target_object.is_working_now)
                goToTargetObject();
            else {
                CSoundManager.StartSound(this, audioSource, work_enemy, 2f);
                // Worker targets on the field are removed before its crop is reset to the "reset"
                // stage.
                CUnitController.Instance.removeWorkerTarget(target_object);
                target_object.resetObject();
                target_object.config.setStageByName("reset");
                target_object.finishWorking();
                StateMashine.SetTrigger(trigerFight);
                // The turn toward the field is started in a zero-delay coroutine, not in this
                // call.
                StartCoroutine(CommonIncludes.doAfterSeconds(0f, () => { nextDirection(target_object.transform.position); }));
                StartCoroutine(waitStopTime(work_timer, () => {
                    // If the boar died during the work time, HitEnemy has already sent it home, so
                    // it does not pick a new field.
                    if (!go_to_base) {
                        StateMashine.SetTrigger(trigerGo);
                        goToTargetObject();
                    }
                }));
            }
            yield break;
        }

        override public void HitEnemy(float damage = 1f) {
            // A boar that is already dead, hidden or playing its death animation ignores hits.
            if (current_HP <= 0f || !isVisible() || StateMashine.GetCurrentAnimatorStateInfo(0).fullPathHash == stateDie)
                return;

            // Positive damage is subtracted; with 2 HP, two hits of 1 are needed, and the second
            // brings HP to 0. Negative damage kills at once by setting HP to -1.
            if (damage >= 0f) {
                current_HP -= damage;
                if (current_HP > 0f)
                    return;
            } else {
                current_HP = -1f;
            }

            if (always_visible_marker)
                always_visible_marker.SetActive(false);
            stopFight();
            if (DeathEvent != null)
                DeathEvent.Invoke();
            StateMashine.SetTrigger(trigerDead);
            // The dead boar runs to movePositions[0]; go_to_base makes its arrival there call
            // destroyEnemy.
            moveTo(movePositions[0]);
            resetSpeed(run_speed);
            go_to_base = true;
            target_object = null;

            CSoundManager.StartSound(this, audioSource, kill_enemy, 0f);

            // The boar's sprite is passed to AddHidenResources when it has a SpriteRenderer.
            if (gameObject.GetComponent<SpriteRenderer>())
                CLevelController.Instance.AddHidenResources(gameObject.GetComponent<SpriteRenderer>().sprite);
        }

        override protected IEnumerator destroyEnemy() {
            StateMashine.SetTrigger(trigerStop);
            setVisible(false);
            CEnemyController.Instance.destroyEnemy(this);
            yield break;
        }

        override public void addAwardsProgress(E_PEOPLE_TYPE war_type) {
            CInGameAwards.Instance.addProgress("boar", 1);
        }

        override protected void scary() {
            var warriors = CUnitController.Instance.getWorkersInZone(radar_zone.bounds);
            // Only dogs inside the radar zone are asked to react to the boar.
            warriors.RemoveAll(w => !checkWarriorType(w.unit_type));
            foreach (var warrior in warriors)
                warrior.tryToScare(this);
        }

        protected void OnMouseUp() {
            if (isAlive() && isVisible() && !go_to_base) {
                CLevelController.Instance.block_object_click = true;
                // A click only works while a dog unit exists; target_setted then records whether
                // the dog took the boar as a target, and the marker mirrors that.
                if (CUnitController.Instance.getWorkerByType(E_PEOPLE_TYPE.E_DOG)) {
                    if (!target_setted) {
                        target_setted = CUnitController.Instance.getWorkerByType(E_PEOPLE_TYPE.E_DOG).GetComponent<FightingWeapon>().addTargetEnemy(this, true);
                        if (marker)
                            marker.SetActive(target_setted);
                    }
                }
            }
        }

        override public bool checkWarriorType(E_PEOPLE_TYPE w_type) {
            if (w_type == E_PEOPLE_TYPE.E_DOG)
                return true;
            return false;
        }

        /// <summary>
        /// The warrior type is ignored; only the dog can be set on the boar.
        /// </summary>
        override public bool isTargetSetted(E_PEOPLE_TYPE w_type = E_PEOPLE_TYPE.E_HERO) {
            return target_setted;
        }
    }
}
