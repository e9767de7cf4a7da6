/*
 * Drives a witch that freezes workers in its radar zone into ice blocks. When DayOrNight equals
 * morning_death, it walks back to its first move position and dies there. aggro_pause_enable
 * switches between two modes: for aggro_pause_timer seconds after a freeze, workers in range are
 * only scared; otherwise the next worker that accepts capture is frozen. Death fades the body
 * materials out over three seconds, then restores alpha and shadows before handing the witch to
 * the enemy controller.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace game {
    public class EnemyWitch : CEnemy {
        private bool aggro_pause_enable;
        [SerializeField]
        private float aggro_pause_timer = 3;
        [SerializeField]
        private float worker_attack_timer = 2;
        private bool go_to_base;

        public bool morning_death = true;

        public AudioClip iceblock_sound;
        public CUniversalObject iceblock_prefab;

        /// <summary>
        /// Left empty: the witch ignores problems on its road.
        /// </summary>
        protected override void problemOnRoad(CUniversalObject problem) {
        }

        protected override void scary() {
            // Each worker in range is either scared or, at most once per call, frozen; the return
            // below ends the scan after a freeze.
            List<CWorker> friends = CUnitController.Instance.getWorkersInZone(radar_zone.bounds, false);

            foreach (CWorker worker in friends) {
                if (aggro_pause_enable) {
					worker.tryToScare(this);
				} else if (worker.takeCaptiveMe(this)) {
                    CSoundManager.StartSound(this, audioSource, iceblock_sound);
                    CWorker current_worker = worker;
                    aggro_pause_enable = true;
                    StartCoroutine(CommonIncludes.doAfterSeconds(aggro_pause_timer, ()=> {
                        aggro_pause_enable = false;
                    }));

                    // When waitStopTime runs this action after worker_attack_timer, the witch
                    // switches back to the walk trigger.
                    StartCoroutine(waitStopTime(worker_attack_timer, () => {
                        StateMashine.SetTrigger(trigerGo);
                    }));

                    StateMashine.SetTrigger(trigerFight);
                    nextDirection(current_worker.transform.position);
                    worker.nextDirection(transform.position);
                    // The ice block appears halfway through the attack, 1 s with the default 2 s
                    // timer. It is not added to a worker that already has one.
                    StartCoroutine(CommonIncludes.doAfterSeconds(worker_attack_timer/2f, () => {
                        if (!worker.GetComponent<WorkerIceBlock>()) {
                            worker.gameObject.AddComponent<WorkerIceBlock>().createIceBlockObject(iceblock_prefab, 25, true);
                        }
                    }));
                    return;
                }
            }

            // This runs only if no worker was frozen in this call. Setting aggro_pause_enable
            // makes the witch scare workers instead of capturing them on its way home.
            if (!go_to_base && CLevelTiming.Instance.DayOrNight == morning_death) {
                StartCoroutine(goToBase());
                aggro_pause_enable = true;
            }
        }

        public override void addAwardsProgress(E_PEOPLE_TYPE war_type) {
            if (war_type == E_PEOPLE_TYPE.E_HERO) {
                CInGameAwards.Instance.addProgress("witch", 1);
            }
        }

        IEnumerator goToBase() {
            go_to_base = true;
            pauseMove(false);
            StateMashine.SetTrigger(trigerGo);
            moveTo(movePositions[0]);
            yield break;
        }

        protected override void Arrived() {
            if (go_to_base) {
                // The flag is cleared before the death starts, so this branch runs once per trip
                // home.
                go_to_base = false;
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

        protected override IEnumerator destroyEnemy() {
            // Award progress counts only for witches that only altar spells can harm.
            if (immune_type == IMMUNE_TYPE.ONLY_ALTAR_SPELL) {
                addAwardsProgress(E_PEOPLE_TYPE.E_HERO);
            }

            current_HP = -1;
            go_to_base = false;
            aggro_pause_enable = false;
            pauseMove();
            radar_zone.enabled = false;
            click_zone.enabled = false;
            if (marker)
                marker.SetActive(false);
            StopCoroutine(goToBase());

            List<Material> all_materials = new List<Material>();
            SkinnedMeshRenderer rend = transform.Find("image").Find("body").GetComponent<SkinnedMeshRenderer>();
            // Shadows are off for the fade and are switched back on at the end, together with full
            // alpha, leaving the renderer as it was before the death.
            rend.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            all_materials.AddRange(rend.materials);

            yield return new WaitForEndOfFrame();
            StartCoroutine(CommonIncludes.universalTimeLerp(1, 0, 3, (float v) => {
                all_materials.ForEach(m => m.color = new Color(1,1,1,v));
            }));
            yield return new WaitForSeconds(3.0f);
            StateMashine.SetTrigger(trigerStop);
            setVisible(false);
            rend.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;

            all_materials.ForEach(m => m.color = new Color(1,1,1,1));
            CEnemyController.Instance.destroyEnemy(this);

            yield break;
        }
    }
}
