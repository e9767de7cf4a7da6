/*
 * Turns a worker sent to this object into a guard. A button press either requests a worker or asks
 * the current one to be released. Each frame Update reads the object's first worker. When that
 * worker reaches the "Work" state, Update equips it with a FightingWeapon, switches it to the
 * warrior material, turns it to idle and starts a radar coroutine. The radar coroutine hands
 * enemies in the radar zone to the worker. After a fight the worker comes back, and a pending
 * release runs freeWorker. freeWorker reverses the change and resets the button.
 */
namespace game
{
    using UnityEngine;
    using UnityEngine.UI;
    using System.Collections;
    using System.Collections.Generic;

    public class MilitaryTent : MonoBehaviour
    {
        public Image button_image;
        public SpriteRenderer button_marker;
        /// <summary>
        /// Update overwrites this each frame from uni_object.getFirstWorker, so it always mirrors
        /// the object's current first worker.
        /// </summary>
        private CWorker worker = null;

        private CUniversalObject uni_object;

        /// <summary>
        /// True while the guard is settled at the tent. The radar clears it when the guard goes
        /// after an enemy, so the arrival setup in Update runs again on return.
        /// </summary>
        private bool worker_come_to_base;
        /// <summary>
        /// Set by a release request; the release waits until the worker is back in the "Work"
        /// state.
        /// </summary>
        private bool free_after_come_to_base;

        private float wait_radar_cooldown = 0.1f;
        private bool radar_enabled;
        public Collider2D radar;
        public SpriteRenderer radar_image;
        

        private Material worker_material;
        private Material warrior_material;
        /// <summary>
        /// Without a CUniversalObject on the same object this component removes itself, because
        /// every other method depends on uni_object.
        /// </summary>
        private void Start()
        {
            uni_object = gameObject.GetComponent<CUniversalObject>();
            if (!uni_object)
            {
                Destroy(this);
                return;
            }
            radar.transform.position = new Vector3(radar.transform.position.x, radar.transform.position.y, 200);
            worker_material = Resources.Load("worker_material") as Material;
            warrior_material = Resources.Load("warrior_material") as Material;
        }
        /// <summary>
        /// With no worker, the press is forwarded to the object's OnMouseUp unless its marker state
        /// is already above zero. The marker is shown if that raises the state. With a worker, any
        /// current fight is stopped and a release is queued.
        /// </summary>
        public void buttonPress()
        {
            if (worker == null)
            {
                if (uni_object.getVMarkerState() > 0)
                {
                    return;
                }
				else
				{
					uni_object.OnMouseUp();
					if (uni_object.getVMarkerState() > 0)
					{
						button_marker.enabled = true;
					}
				}
            }
            else
            {
                if (worker.GetComponent<FightingWeapon>() && worker.GetComponent<FightingWeapon>().target_enemy != null)
                {
                    worker.GetComponent<FightingWeapon>().stopFight("StopFight");
                }
                // The release itself happens in Update, once the worker is back in the "Work"
                // state.
                free_after_come_to_base = true;
                button_marker.enabled = true;
            }

        }
        /// <summary>
        /// Stopping all coroutines also ends searchTarget. The worker loses its FightingWeapon,
        /// gets the plain material back and has its untouch and shield helpers refreshed,
        /// presumably because these depend on the renderer. The button turns grey and translucent
        /// and its title becomes "add_worker".
        /// </summary>
        private void freeWorker()
        {
            StopAllCoroutines();
            worker_come_to_base = false;
            free_after_come_to_base = false;
            button_image.color = CommonIncludes.ConvertColor(160, 160, 160, 180);
            button_marker.enabled = false;
            enableRadar(false);
            uni_object.finishWorking(worker);
            Destroy(worker.GetComponent<FightingWeapon>());
            worker.transform.Find("image").Find("body").GetComponent<SkinnedMeshRenderer>().material = worker_material;
            if (worker.GetComponent<WorkerUntouch>())
            {
                worker.GetComponent<WorkerUntouch>().updateUntouch();
            }
            if (worker.GetComponent<WorkerShield>())
            {
                worker.GetComponent<WorkerShield>().updateShield();
            }
            worker = null;
            if (button_image.transform.parent.GetComponent<ButtonBubble>())
            {
                button_image.transform.parent.GetComponent<ButtonBubble>().Title = "add_worker";
            }
        }

        private void Update()
        {
            // The marker is hidden once the object's marker state drops to 0, unless a release is
            // pending.
            if ((button_marker.enabled) && (!free_after_come_to_base) && (uni_object.getVMarkerState() == 0))
            {
                button_marker.enabled = false;
            }

            worker = uni_object.getFirstWorker();
            if (worker)
            {
                if (worker.getCurrentStateInfo().IsName("Work"))
                {
                    if (free_after_come_to_base)
                    {
                        freeWorker();
                        return;
                    }
                    // FightingWeapon doubles as the flag for a worker already converted to a
                    // warrior. A guard returning from a fight skips the conversion and only redoes
                    // the idle setup below.
                    if (!worker_come_to_base)
                    {
                        if (!worker.GetComponent<FightingWeapon>())
                        {
                            worker.transform.Find("image").Find("body").GetComponent<SkinnedMeshRenderer>().material = warrior_material;
                            if (worker.GetComponent<WorkerUntouch>())
                            {
                                worker.GetComponent<WorkerUntouch>().updateUntouch();
                            }
                            if (worker.GetComponent<WorkerShield>())
                            {
                                worker.GetComponent<WorkerShield>().updateShield();
                            }
                            worker.gameObject.AddComponent<FightingWeapon>();
                            if (button_image.transform.parent.GetComponent<ButtonBubble>())
                            {
                                button_image.transform.parent.GetComponent<ButtonBubble>().Title = "stop_working";
                            }
                            // If a SuperMercenary exists in the scene, it upgrades each newly
                            // converted warrior.
                            SuperMercenary sp = FindObjectOfType<SuperMercenary>();
                            if (sp)
                            {
                                sp.upgradeWarriorPower(worker);
                            }
                        }
                        worker_come_to_base = true;
                        // The radar stays on across fights, so on a later return this call finds
                        // the state unchanged and does nothing.
                        enableRadar(true);
                        worker.SetWorkAnimation("military_idle", 0);
                        // Passing a point one unit below the worker makes it face downward.
                        worker.nextDirection(worker.transform.position - new Vector3(0, 1), true);
                        button_marker.enabled = false;
                        button_image.color = CommonIncludes.ConvertColor(255, 255, 255, 255);
                    }
                }
            }
        }

        /// <summary>
        /// Only a change of state starts or stops anything, so repeated calls with the same value
        /// are ignored.
        /// </summary>
        private void enableRadar(bool b)
        {
            if (radar_enabled == b)
            {
                return;
            }
            radar_enabled = b;

            if (radar_enabled)
            {
                StartCoroutine(searchTarget());
            }
            else
            {
                StopCoroutine(searchTarget());
            }
        }
        private void OnMouseEnter()
        {
            radar_image.enabled = true;
        }
        private void OnMouseExit()
        {
            radar_image.enabled = false;
        }
        /// <summary>
        /// The coroutine polls every 0.1 s while the radar is on. It assigns a target only when
        /// there is a worker, the worker has no current enemy and no release is pending.
        /// </summary>
        private IEnumerator searchTarget()
        {
            while (radar_enabled)
            {
                CEnemy target = getNextTarget();
                if ((target != null) && (worker != null) && (worker.GetComponent<FightingWeapon>().target_enemy == null))
                {
                    if ((!free_after_come_to_base) && (worker.GetComponent<FightingWeapon>().addTargetEnemy(target, false)))
                    {
                        // A successful assignment marks the guard as having left, so Update reruns
                        // its arrival setup when the worker is back in "Work".
                        worker_come_to_base = false;
                    }
                }
                yield return new WaitForSeconds(wait_radar_cooldown);
            }
        }
        /// <summary>
        /// The first enemy in the radar zone is taken, after removing enemies already targeted by a
        /// hero and enemies with any immunity; null is returned when none remain.
        /// </summary>
        private CEnemy getNextTarget()
        {
			List<CEnemy> new_enemies = CEnemyController.Instance.getEnemiesInZone(radar);
            new_enemies.RemoveAll((e) => e.isTargetSetted(E_PEOPLE_TYPE.E_HERO));
            new_enemies.RemoveAll(e => e.immune_type != IMMUNE_TYPE.NONE);
            return (new_enemies.Count > 0) ? new_enemies[0] : null;
        }
    }
}
