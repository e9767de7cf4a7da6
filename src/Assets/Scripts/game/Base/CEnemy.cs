/*
 * An enemy that walks a waypoint route, scares workers near it, can be fought or clicked to send
 * the hero at it, and dies through HitEnemy. Start hides it and turns off its colliders until
 * activateEnemy, which needs a route from setMovePositions, places it on the first waypoint and
 * starts it moving. Arrived moves along the route by step: it loops on a closed route and turns
 * back on an open one, and problemOnRoad reverses it. On death, destroyEnemy waits out the
 * animation and then hands the enemy to CEnemyController. fight_enable, target_setted and the two
 * colliders hold the fight state used by startFight, stopFight, freezeEnemy and Update.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace game
{
    public class CEnemy : CPeople
    {
        public float max_HP=10.0f;
        /// <summary>
        /// Reset to max_HP in Start and in every activateEnemy; the enemy counts as alive only
        /// while this is above 0.
        /// </summary>
        public float current_HP;
        /// <summary>
        /// Any value other than NONE blocks non-negative damage and makes the enemy count as
        /// already targeted.
        /// </summary>
        public IMMUNE_TYPE immune_type = IMMUNE_TYPE.NONE;
        protected Collider radar_zone;
        protected Collider click_zone;
        /// <summary>
        /// True from startFight to stopFight; while false, a live and visible enemy scares workers
        /// each frame.
        /// </summary>
        public bool fight_enable;
        public bool target_setted;
        public AudioClip create_enemy;
        public AudioClip kill_enemy;
        public AudioClip work_enemy;
        public E_ENEMY_TYPES enemy_type;
        public GameObject marker;        
        public GameObject always_visible_marker;
        /// <summary>
        /// Seconds the hint marker stays up; Update counts it down and clamps it to 0 when it runs
        /// out.
        /// </summary>
        public float always_visible_timer = 1000000f;
        public GameObject start_effect_prefab;

        protected Animator StateMashine;
        protected AudioSource audioSource;                
        private bool first_time_moving = true;

        private bool need_show_tip = true;

        protected static int trigerStop = Animator.StringToHash("Stop");
        protected static int trigerGo = Animator.StringToHash("Move");
        protected static int trigerGoWithBag = Animator.StringToHash("MoveWithBag");
        protected static int trigerFight = Animator.StringToHash("Attack");
        /// <summary>
        /// Losing a fight and dying fire the same "LosingFight" trigger.
        /// </summary>
        protected static int trigerStopFight = Animator.StringToHash("LosingFight");
        protected static int trigerDead = Animator.StringToHash("LosingFight");
        protected static int trigerWork = Animator.StringToHash("Work");

        /// <summary>
        /// HitEnemy compares the current state's full path hash with this to ignore hits while the
        /// enemy is dying.
        /// </summary>
        protected static int stateDie = Animator.StringToHash("Base.Die");
        protected static int stateInHome = Animator.StringToHash("Base.InHome");
        /// <summary>
        /// Waypoint indices, where [0] is the spawn point; moveIndex and step walk through them.
        /// </summary>
        protected List<int> movePositions;
        protected int moveIndex=-1;
        /// <summary>
        /// +1 walks forward along movePositions, -1 walks back.
        /// </summary>
        protected int step = 1;

        /// <summary>
        /// When set, problemOnRoad heads for the last waypoint instead of turning back.
        /// </summary>
        protected bool custom_enemy_move;

        private int indexNextPosition;
        
        /// <summary>
        /// Leaves the enemy invisible and unclickable until activateEnemy, and clones and hides
        /// both marker prefabs. The bonus is computed from the type and the base speed and then
        /// added to it.
        /// </summary>
        protected void Start()
        {
            base.Start();
            current_HP = max_HP;
            audioSource = gameObject.AddComponent<AudioSource>();
            StateMashine = gameObject.getChildGameObject("image").GetComponent<Animator>();
            radar_zone = gameObject.getChildGameObject("radar_zone").GetComponent<Collider>();
            click_zone = gameObject.GetComponent<Collider>();

            radar_zone.enabled = false;
            click_zone.enabled = false;
            setVisible(false);

            if (marker)
            {
                marker = Instantiate<GameObject>(marker);
                marker.SetActive(false);

                if (GetComponent<EnemyBubble>())
                {
                    GetComponent<EnemyBubble>().BubblePos = marker.getChildGameObject("bubble_pos").transform;
                }
            }

            if (always_visible_marker)
            {
                always_visible_marker = Instantiate<GameObject>(always_visible_marker);
                always_visible_marker.SetActive(false);
            }       

            speed += CInGameBonus.getBonusSpeed(enemy_type, speed);
        }

        public void SetWorkAnimation(string animationName)
        {           
            StateMashine.Play(animationName, -1, 0f);
        }
        /// <summary>
        /// Turning the animator off also clears fight_enable and turns off both colliders;
        /// freezeEnemy depends on this.
        /// </summary>
        public void enableAnimator(bool b)
        {
            StateMashine.enabled = b;
            if (!b)
            {
                fight_enable = false;
                StateMashine.SetTrigger(trigerGo);
            }
            radar_zone.enabled = b;
            click_zone.enabled = b;
        }

        /// <summary>
        /// The list is copied, so later changes to the caller's list do not reach this enemy.
        /// moveIndex starts at 1 because index 0 is the spawn point. A null path is ignored, and
        /// activateEnemy then keeps returning false.
        /// </summary>
        public void setMovePositions(List<int> path)
        {
            if (path == null)
            {
                return;
            }

            movePositions = new List<int>(path);            
            moveIndex = 1;
        }

        /// <summary>
        /// Returns false with no route, an empty route or a subclass exception. Otherwise it
        /// restores HP, resets the direction, places the enemy on movePositions[0] and walks toward
        /// movePositions[1].
        /// </summary>
        public virtual bool activateEnemy()
        {
            if (movePositions == null)
            {
                return false;
            }
            if (movePositions.Count == 0)
            {
                return false;
            }
            if (checkCustomExceptions())
            {
                return false;
            }

            custom_enemy_move = false;
            current_HP = max_HP;

            moveIndex = 1;
            step = 1;

            Vector3 cur_pos = CWaypoins.Instance.getPoint(movePositions[0]).position;
            setCurrentPosition(cur_pos);

            StateMashine.SetTrigger(trigerGo);

            resetRoad();
            moveTo(movePositions[moveIndex]);

            // The spawn waypoint is stored, and BossController sends mercenaries to it.
            LastRoadPoint = movePositions[0];

            CSoundManager.StartSound(this, audioSource, create_enemy, 0f);

            setVisible(true);            
            target_setted = false;

            if (marker)
            {
                marker.SetActive(false);
            }

            if (always_visible_marker)
            {
                // The hint shows only when the profile's isShowHint is nonzero and hint time
                // remains.
                if (CProfileManager.getProperty("isShowHint") != 0 && always_visible_timer > 0f)
                {
                    always_visible_marker.SetActive(true);
                }
            }

            radar_zone.enabled = true;
            click_zone.enabled = true;

            showEffect(cur_pos);

            // Cleared after showEffect, so only the first activation instantiates the effect and
            // later ones reuse that instance.
            first_time_moving = false;
            return true;
        }

        virtual protected bool checkCustomExceptions()
        {
            return false;
        }

        protected void showEffect(Vector3 cur_pos)
        {
            if (start_effect_prefab)
            {
                // Pulls the effect 10 units toward negative z, in front of the enemy's own depth.
                cur_pos.z -= 10f;
                if (first_time_moving)
                {
                    start_effect_prefab = Instantiate<GameObject>(start_effect_prefab);
                }
                start_effect_prefab.transform.position = cur_pos;
                start_effect_prefab.GetComponent<Animator>().Play("blast");
            }
        }

        /// <summary>
        /// A plain enemy always reports one active warrior.
        /// </summary>
        public virtual int getActiveWarriorsCount()
        {
            return 1;
        }

        protected void Update()
        {
            base.Update();
            if (marker)
            {
                marker.transform.position = new Vector3(transform.position.x, transform.position.y, -7.5f);
            }
            // With 2 s left, the timer drops below 0 after about 2 s; the marker is hidden and the
            // timer clamped to 0 so this block stops running.
            if (always_visible_marker && always_visible_timer > 0f)
            {
                always_visible_timer -= Time.deltaTime;
                always_visible_marker.transform.position = new Vector3(transform.position.x, transform.position.y, -7.5f);
                if (CProfileManager.getProperty("isShowHint") == 0 || always_visible_timer < 0f)
                {
                    always_visible_marker.SetActive(false);
                    always_visible_timer = 0f;
                }
            }
            if (!fight_enable && isAlive() && isVisible())
            {
                scary();
            }           
        }

        /// <summary>
        /// Only works while radar_zone is on; every worker inside its bounds gets ScareMe(this, 0).
        /// </summary>
        virtual protected void scary()
        {
            if (radar_zone.enabled)
            {
                var workers = CUnitController.Instance.getWorkersInZone(radar_zone.bounds);
                workers.ForEach(delegate(CWorker w)
                {
                    w.ScareMe(this, 0);
                });
            }
        }

        public bool isAlive()
        {
            return current_HP > 0;
        }

        /// <summary>
        /// False while frozen, since freezeEnemy turns the animator off.
        /// </summary>
        public virtual bool isFreedom()
        {
            return current_HP > 0 && StateMashine.enabled;
        }

        public bool isUntouchable()
        {
            return immune_type != IMMUNE_TYPE.NONE;
        }

        /// <summary>
        /// Closed route [A,B,C,A]: after the last A, moveIndex becomes 4, which is past the end, so
        /// it resets to 1 and heads to B. Open route [A,B,C]: after C, moveIndex goes to 1 with
        /// step -1, then 0, then -1, which flips back to index 1 with step +1. A subclass taking
        /// the custom move at an open end returns without a new target.
        /// </summary>
        protected override void Arrived()
        {           
            moveIndex += step;
            if (moveIndex >= movePositions.Count)
            {
                if (movePositions[0] == movePositions[movePositions.Count - 1])
                {
                    moveIndex = 1;
                    step = 1;
                }
                else
                {
                    moveIndex = movePositions.Count-2;
                    step = -step;
                    custom_enemy_move = enableCustomMove();
                    if (custom_enemy_move)
                    {
                        return;
                    }
                }
            }
            else
            if (moveIndex < 0)
            {
                moveIndex = 1;
                step = -step;
            }

            moveTo(movePositions[moveIndex]);
        }

        virtual protected bool enableCustomMove()
        {
            return false;
        }

        /// <summary>
        /// Reverses step and goes back one waypoint, skipping one more if that waypoint is the
        /// blocked place. Heading to index 3 with step +1, the enemy turns to index 2, or to index
        /// 1 if movePositions[2] is the problem's place. In custom move it heads for the final
        /// waypoint instead.
        /// </summary>
        protected override void problemOnRoad(CUniversalObject problem)
        {

            if (!custom_enemy_move)
            {
                step = -step;
                moveIndex += step;
                if (problem.place_pos == movePositions[moveIndex])
                {
                    moveIndex += step;                    
                }
                moveTo(movePositions[moveIndex]);            
            }
            else
            {               
                moveTo(movePositions[movePositions.Count-1]);
            }
        }

        /// <summary>
        /// Pauses for stopTime. It resumes and runs need_to_do only if the enemy is still out of a
        /// fight, alive and visible, and first waits for any freeze to end. Otherwise it stays
        /// paused.
        /// </summary>
        protected IEnumerator waitStopTime(float stopTime, CommonIncludes.procedure need_to_do = null)
        {
            pauseMove(true);            
            yield return new WaitForSeconds(stopTime);            
            if (!fight_enable && isAlive() && isVisible())
            {
                yield return new WaitWhile(() => StateMashine.enabled==false);
                pauseMove(false);
                if (need_to_do != null)
                {
                    need_to_do();
                }
            }
        }

        /// <summary>
        /// Both colliders go off, so the enemy can't be clicked and stops scaring workers during
        /// the fight.
        /// </summary>
        virtual public void startFight(CWorker warrior)
        {
            StateMashine.SetTrigger(trigerFight);
            fight_enable = true;
            target_setted = true;
            radar_zone.enabled = false;
            click_zone.enabled = false;
            pauseMove(true);
            nextDirection(warrior.transform.position);

            if (marker)
            {
                marker.SetActive(false);
            }

            if (always_visible_marker)
            {
                always_visible_marker.SetActive(false);
            }
        }

        /// <summary>
        /// While isMoving it returns before re-enabling anything. When called from HitEnemy on
        /// death, isAlive is false, so the enemy does not resume.
        /// </summary>
        virtual public void stopFight(CWorker warrior = null)
        {
            target_setted = false;
            fight_enable = false;
            if (marker)
            {
                marker.SetActive(false);
            }
            if (isMoving)
            {
                return;
            }
            if (isAlive())
            {
                pauseMove(false);
                radar_zone.enabled = true;
                click_zone.enabled = true;
                StateMashine.SetTrigger(trigerGo);
            }
        }

        /// <summary>
        /// Ignored when the enemy is dead, invisible or already in the Die state. Non-negative
        /// damage is blocked by immunity; with max_HP 10, hits of 4 leave 6, then 2, then -2, and
        /// the third hit kills. Negative damage sets HP to -1 and skips the immunity check. A kill
        /// records "enemy_kill" progress, adds the enemy's sprite as a hidden resource and starts
        /// removal.
        /// </summary>
        virtual public void HitEnemy(float damage = 1f)
        {
            if (current_HP <= 0 || !isVisible() || StateMashine.GetCurrentAnimatorStateInfo(0).fullPathHash == stateDie)
            {
                return;
            }

            if (damage >= 0)
            {
                if (immune_type != IMMUNE_TYPE.NONE)
                {
                    return;
                }

                current_HP -= damage;
                if (current_HP > 0)
                {
                    return;
                }
            }
            else
            {
                current_HP = -1f;
            }            

            if (always_visible_marker)
            {
                always_visible_marker.SetActive(false);
            }
            stopFight();
            pauseMove(true);

            StateMashine.SetTrigger(trigerDead);
            CInGameAwards.Instance.addProgress("enemy_kill", 1);

            CSoundManager.StartSound(this, audioSource, kill_enemy, 0f);
            
            if (gameObject.GetComponent<SpriteRenderer>())
            {
                CLevelController.Instance.AddHidenResources(gameObject.GetComponent<SpriteRenderer>().sprite, 1);
            }

            StartCoroutine(destroyEnemy());
        }

        virtual public void addAwardsProgress(E_PEOPLE_TYPE war_type)
        {

        }

        /// <summary>
        /// Waits for the length of the animator state current at that moment, then hides the enemy
        /// and returns it to its base through CEnemyController.
        /// </summary>
        virtual protected IEnumerator destroyEnemy()
        {
            radar_zone.enabled = false;
            click_zone.enabled = false;
            CSoundManager.StartSound(this, audioSource, kill_enemy, 0f);

            float length = StateMashine.GetCurrentAnimatorStateInfo(0).length;
            yield return new WaitForSeconds(length);
            
           
            StateMashine.SetTrigger(trigerStop);
            setVisible(false);

            CEnemyController.Instance.destroyEnemy(this);
            yield break;
        }

        /// <summary>
        /// need_show_tip stops overlapping runs while the tip child shows for 3 s. With no tip
        /// child the flag stays false, so later calls exit at once.
        /// </summary>
        private IEnumerator showArrow()
        {
            if (!need_show_tip)
            {
                yield break;
            }

            need_show_tip = false;

            GameObject tip = gameObject.getChildGameObject("tip");
            if (!tip)
            {
                yield break;
            }

            tip.SetActive(true);
            yield return new WaitForSeconds(3f);
            tip.SetActive(false);
            need_show_tip = true;
            yield break;
        }

        /// <summary>
        /// Only acts if a hero exists and this enemy isn't already targeted or immune. The marker
        /// shows whether addTargetEnemy accepted the enemy.
        /// </summary>
        protected void OnMouseUp()
        {
            if (!isAlive() || !isVisible())
            {
                return;
            }
            CLevelController.Instance.block_object_click = true;

            if (CUnitController.Instance.getWorkerByType(E_PEOPLE_TYPE.E_HERO) && !isTargetSetted(E_PEOPLE_TYPE.E_HERO))
            {
                target_setted = CUnitController.Instance.getWorkerByType(E_PEOPLE_TYPE.E_HERO).GetComponent<FightingWeapon>().addTargetEnemy(this, true);
                if (marker)
                {
                    marker.SetActive(target_setted);
                }
            }
        }

        public virtual void setTarget(bool b = true, CWorker warrior = null)
        {
            target_setted = b;

            if (marker)
            {
                marker.SetActive(target_setted);
            }
        }

        /// <summary>
        /// Immune enemies always report true, so getRandomAliveEnemy never picks them.
        /// </summary>
        public virtual bool isTargetSetted(E_PEOPLE_TYPE w_type = E_PEOPLE_TYPE.E_HERO)
        {
            return target_setted | (immune_type != IMMUNE_TYPE.NONE);
        }

        public virtual bool checkWarriorType(E_PEOPLE_TYPE w_type)
        {            
            return true;
        }

        /// <summary>
        /// Freezing clears the target, pauses the enemy, turns off the animator and colliders, and
        /// moves z by +0.55. Unfreezing moves it by -0.55. Calls must alternate, or the depth
        /// drifts by 0.55 each time.
        /// </summary>
        public virtual void freezeEnemy(bool b)
        {
            float y = 0.55f;
            float self_y = b ? y : -y;

            if (b)
            {
                setTarget(false);
            }

            pauseMove(b);
            enableAnimator(!b);
            Vector3 cur_pos = transform.position;
            transform.position = new Vector3(cur_pos.x, cur_pos.y, cur_pos.z + self_y);
        }
    }
}
