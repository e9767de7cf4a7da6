/*
 * Drives an enemy that freezes the workers it catches and, when beaten, runs back to its first
 * waypoint before vanishing. scary takes at most one captive per aggro window, fights it and
 * encases it in an ice block; during the pause it only tries to scare other workers in the radar
 * zone. HitEnemy starts the retreat instead of dying in place, and Arrived finishes it through
 * destroyEnemy once go_to_base is set. Only the dog can be sent against it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace game
{
    public class EnemyScorpion : CEnemy
    {
        [SerializeField] float aggro_pause_timer = 3;
        [SerializeField] float worker_attack_timer = 2f;
        float walk_speed;
        float run_speed;
        bool go_to_base = false;
        bool aggro_pause_enable = false;
        public CUniversalObject iceblock_prefab;

        void Start()
        {
            base.Start();

            walk_speed = speed;
            // The retreat runs at four times walking speed, e.g. a speed of 1.5 gives 6.
            run_speed = walk_speed * 4;

        }

        protected override void Arrived()
        {
            if (go_to_base)
            {
                go_to_base = false;
                StartCoroutine(destroyEnemy());
                resetSpeed(walk_speed);
            }
            else base.Arrived();
        }

        public override void HitEnemy(float damage = 1f)
        {
            // Ignores hits once it is dead, invisible or already in the die animation state.
            if (current_HP <= 0 || !isVisible() || StateMashine.GetCurrentAnimatorStateInfo(0).fullPathHash == CEnemy.stateDie) return;
            if (damage >= 0)
            {
                // Non-negative damage is subtracted, e.g. HP 3 hit for 1 leaves 2 and the method
                // returns; negative damage sets HP to -1 and kills at once.
                current_HP -= damage;
                if (current_HP > 0) return;
            }
            else
            {
                current_HP = -1;
            }

            if (always_visible_marker) always_visible_marker.SetActive(false);
            stopFight();
            StateMashine.SetTrigger(CEnemy.trigerDead);
            // Instead of dying in place the scorpion runs to its first waypoint; Arrived sees
            // go_to_base and destroys it there.
            moveTo(movePositions[0]);
            resetSpeed(run_speed);
            go_to_base = true;
            CSoundManager.StartSound(this, audioSource, kill_enemy, 0.0f);
            if (this.gameObject.GetComponent<SpriteRenderer>()) CLevelController.Instance.AddHidenResources(this.gameObject.GetComponent<SpriteRenderer>().sprite, 1);
        }

        protected override IEnumerator destroyEnemy()
        {
            StateMashine.SetTrigger(CEnemy.trigerStop);
            setVisible(false);
            CEnemyController.Instance.destroyEnemy(this);
            yield break;
        }

        public override void addAwardsProgress(E_PEOPLE_TYPE war_type)
        {
            CInGameAwards.Instance.addProgress("scorp");
        }

        protected override void scary()
        {
            List<CWorker> workers = CUnitController.Instance.getWorkersInZone(radar_zone.bounds);

            foreach (CWorker w in workers)
            {
                // While the aggro pause is on, every worker in range is only scared; otherwise the
                // first worker that accepts capture is taken and the loop stops.
                if (aggro_pause_enable) w.tryToScare(this);
                else if (w.takeCaptiveMe(this))
                {
                    CWorker cur_w = w;
                    aggro_pause_enable = true;
                    StartCoroutine(CommonIncludes.doAfterSeconds(aggro_pause_timer, () =>
                    {
                        aggro_pause_enable = false;
                    }));
                    StartCoroutine(waitStopTime(worker_attack_timer, () =>
                    {
                        StateMashine.SetTrigger(CEnemy.trigerGo);
                    }));
                    StateMashine.SetTrigger(CEnemy.trigerFight);
                    nextDirection(cur_w.transform.position, true);
                    w.nextDirection(transform.position, true);
                    // Halfway through the attack (1 second with the default of 2), the worker gets
                    // an ice block unless it already has one.
                    StartCoroutine(CommonIncludes.doAfterSeconds(worker_attack_timer / 2f, delegate {
                        if (!w.GetComponent<WorkerIceBlock>()) w.gameObject.AddComponent<WorkerIceBlock>().createIceBlockObject(iceblock_prefab, 15);
                    }));
                    return;
                }
            }
        }

        protected void OnMouseUp()
        {
            // Clicks are ignored during the retreat; target_setted stays true once the dog accepts
            // the target, so later clicks do nothing.
            if (!isAlive() || !isVisible() || go_to_base) return;
            CLevelController.Instance.block_object_click = true;
            if (CUnitController.Instance.getWorkerByType(E_PEOPLE_TYPE.E_DOG) && !target_setted)
            {
                target_setted = CUnitController.Instance.getWorkerByType(E_PEOPLE_TYPE.E_DOG).GetComponent<FightingWeapon>().addTargetEnemy(this, true);
                if (marker) marker.SetActive(target_setted);
            }
        }

        public override bool checkWarriorType(E_PEOPLE_TYPE w_type)
        {
            return (w_type == E_PEOPLE_TYPE.E_DOG);
        }

        public override bool isTargetSetted(E_PEOPLE_TYPE w_type = E_PEOPLE_TYPE.E_HERO)
        {
            return target_setted;
        }
    }
}
