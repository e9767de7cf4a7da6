/*
 * Lets the player send mercenaries one by one against a boss enemy, and settles the fight by
 * polling progress on a timer. Start needs CEnemy and NeedStepByStep on the same object. It clones
 * multi_marker and wires up that clone's markers, "mid" icons, timing slider and bubble anchor.
 * Each accepted click dispatches a free mercenary and lights one marker. Each warrior passed to
 * startFight joins warriors, and the first one starts considerPrice. considerPrice then ends in
 * killBoss or stopFight, and both clear the warriors, the markers and current_warrior_count.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class BossController : MonoBehaviour
    {
        /// <summary>
        /// Caps dispatches counted by current_warrior_count, not the size of warriors.
        /// </summary>
        public int max_warrior_count = 4;
        /// <summary>
        /// Start replaces the prefab with its instance, which must have children "markers",
        /// "icons", "timing" (with a Slider) and "bubble_pos".
        /// </summary>
        public GameObject multi_marker;
        /// <summary>
        /// Standing spots for the second and later warriors.
        /// </summary>
        public GameObject[] offset_points;

        /// <summary>
        /// Counts mercenaries sent by clicks since the last reset. It can run ahead of
        /// warriors.Count, because a warrior joins only when startFight is called for it.
        /// </summary>
        private int current_warrior_count;

        /// <summary>
        /// Warriors in arrival order; warriors[0] decides the damage factor in considerPrice.
        /// </summary>
        private List<CWorker> warriors;
        private CEnemy enemy;
        private SpriteRenderer[] markers;
        private NeedStepByStep step;
        private Slider timing_slider;
        private GameObject bubble_pos;

        /// <summary>
        /// Stays true while the pointer is over the boss, so Update redraws the bubble every frame.
        /// </summary>
        private bool is_bubble_visible;

        private void Start()
        {
            enemy = GetComponent<CEnemy>();
            step = GetComponent<NeedStepByStep>();

            // Destroy(this) removes only this component; the GameObject and its enemy stay.
            if (!enemy || !step)
            {
                Destroy(this);
                return;
            }

            warriors = new List<CWorker>();

            if (multi_marker)
            {
                multi_marker = Instantiate<GameObject>(multi_marker);
                var m = multi_marker.getChildGameObject("markers");
                markers = m.GetComponentsInChildren<SpriteRenderer>(true);

                var icons_parent = multi_marker.getChildGameObject("icons");
                var icons_list = new List<SpriteRenderer>();
                // Only sprites named "mid" are passed to NeedStepByStep as its icons.
                System.Array.ForEach(icons_parent.GetComponentsInChildren<SpriteRenderer>(true), delegate(SpriteRenderer icon)
                {
                    if (icon.name == "mid")
                    {
                        icons_list.Add(icon);                       
                    }
                });
                if (GetComponent<NeedStepByStep>())
                {
                    GetComponent<NeedStepByStep>().setIcons(icons_list);
                }

                timing_slider = multi_marker.getChildGameObject("timing").GetComponent<Slider>();
                bubble_pos = multi_marker.getChildGameObject("bubble_pos");
            }
        }

        public int getActiveWarriorsCount()
        {
            return warriors.Count;            
        }

        private void Update()
        {
            if (multi_marker)
            {
                // Keeps the marker over the boss in x and y at a fixed depth of -7.5.
                multi_marker.transform.position = new Vector3(transform.position.x, transform.position.y, -7.5f);
            }

            if (is_bubble_visible)
            {
                showBubble();
                CLevelController.Instance.Bubble.updatePosition(bubble_pos.transform.position);
            }
        }

        private void OnMouseUp()
        {
            // Set before any check, so the click is consumed even when it is rejected below.
            CLevelController.Instance.block_object_click = true;

            if (current_warrior_count >= max_warrior_count)
            {
                return;
            }

            // Needs more mercenaries in total than are already dispatched; with 3 mercenaries and
            // 3 dispatched the click is rejected.
            if (CUnitController.Instance.getAllWarkersByType(E_PEOPLE_TYPE.E_MERCENARY).Count <= current_warrior_count)
            {
                return;
            }

            if (!CLevelController.Instance.EnoughResource(step.Resource, 1) || !enemy.isAlive())
            {
                return;
            }

            var warrior = CUnitController.Instance.getFreeUnit(E_PEOPLE_TYPE.E_MERCENARY, enemy.LastRoadPoint);
            if (!warrior)
            {
                return;
            }

            // The marker for dispatch index k is lit; dispatches past the marker count still
            // increase the counter.
            if (markers != null && markers.Length > current_warrior_count)
            {
                markers[current_warrior_count].gameObject.SetActive(true);
            }
            current_warrior_count++;

            warrior.GetComponent<FightingWeapon>().addTargetEnemy(enemy, false);
        }

        private void OnMouseEnter()
        {
            showBubble();
            is_bubble_visible = true;
        }

        private void OnMouseExit()
        {
            CLevelController.Instance.Bubble.hideBubble();
            is_bubble_visible = false;
        }

        private void OnMouseOver()
        {
            if (GetComponent<NeedStepByStep>().needIsChanged())
            {
                showBubble();
            }
        }

        private void showBubble()
        {
            var bubble_info = new BubbleInfo("green_boss", bubble_pos.transform.position, GetComponent<NeedStepByStep>().getCurrentNeed());
            CLevelController.Instance.Bubble.ShowBubble(bubble_info);
        }

        /// <summary>
        /// The first warrior turns the boss toward itself and starts the timer. Warrior n (n ≥ 2)
        /// moves to offset_points[n-2]; with 3 points, warriors 2 to 4 are placed and any later
        /// ones stay where they are. setTarget(false) hides the boss's own target marker.
        /// </summary>
        public void startFight(CWorker warrior)
        {
            enemy.pauseMove(true);
            if (warriors.Count == 0)
            {
                enemy.nextDirection(warrior.transform.position);
                StartCoroutine(considerPrice());
            }
            else 
            {
                if (warriors.Count <= offset_points.Length)
                {
                    warrior.setCurrentPosition(offset_points[warriors.Count - 1].transform.position, 0f);
                }
            }
            warriors.Add(warrior);
            enemy.setTarget(false);
        }
        
        /// <summary>
        /// Sends "StopFight" to every warrior and hides all markers. Zeroing current_warrior_count
        /// lets new clicks dispatch again.
        /// </summary>
        private void stopFight()
        {
            warriors.ForEach(delegate(CWorker w)
            {
                w.GetComponent<FightingWeapon>().stopFight("StopFight");
            });            
            warriors.Clear();            
            if (markers != null)
            {
                Array.ForEach<SpriteRenderer>(markers, delegate(SpriteRenderer m) {
                    m.gameObject.SetActive(false);
                });
            }
            enemy.stopFight();
        
            current_warrior_count = 0;
        }

        /// <summary>
        /// HitEnemy(-1f) takes CEnemy's negative-damage branch, which kills regardless of immunity.
        /// </summary>
        private void killBoss()
        {
            stopFight();
            if (multi_marker)
            {
                multi_marker.SetActive(false);
            }
            enemy.HitEnemy(-1f);
        }

        /// <summary>
        /// Every 0.25 s it asks step for the work ratio, passing the warrior count and a factor of
        /// 2 when the first warrior's damage is exactly 1000, otherwise 1. A negative ratio ends
        /// the fight without a kill, and a ratio of 1 or more kills the boss. The slider shows what
        /// is left: a ratio of 0.25 sets it to 0.75.
        /// </summary>
        private IEnumerator considerPrice()
        {
            float work_ratio = 0f;

            while (work_ratio < 1f)
            {
                yield return new WaitForSeconds(0.25f);
                var factor = warriors[0].GetComponent<FightingWeapon>().damage == 1000f ? 2 : 1;
                work_ratio = step.getNextStep(warriors.Count, factor);

                if (work_ratio < 0f)
                {
                    stopFight();
                    yield break;
                }

                if (timing_slider)
                {
                    timing_slider.value = Mathf.Lerp(1f, 0f, work_ratio);
                }
            }
            killBoss();
            yield break;
        }
    }
}
