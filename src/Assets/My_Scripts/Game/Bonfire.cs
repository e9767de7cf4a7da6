/*
 * Bonfire driven by a button on a CUniversalObject. Update notices when a worker has been assigned
 * and turns on a radar: one coroutine hits the first enemy in range that no hero targets every 0.1
 * seconds, and another charges resource_count of resource every second. When payment fails, or the
 * button is pressed while a worker is present, the coroutines stop, the worker is released and the
 * button returns to its add-worker look.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

namespace game
{
    public class Bonfire : MonoBehaviour
    {
        public Image button_image;
        public SpriteRenderer button_marker;
        CWorker worker;

        CUniversalObject uni_object;
        bool radar_enabled;
        float wait_radar_cooldown = 0.1f;
        public int resource_count = 1;

        public Collider2D radar;
        public SpriteRenderer radar_image;
        public Sprite resource;

        bool first_time_enabled;
        /// <summary>
        /// Shared by all bonfires. It is found once under the level's "darkness" object, and each
        /// call clones it under the same parent.
        /// </summary>
        static GameObject fire_light_template = null;
        private static GameObject createFireLight()
        {
            if(fire_light_template == null)
            {
                GameObject darkness_object = CommonIncludes.getChildGameObject(CLevelController.Instance.gameObject, "darkness");
                fire_light_template = CommonIncludes.getChildGameObject(darkness_object, "fire_halo");
            }
            return Instantiate(fire_light_template, fire_light_template.transform.parent);
        }

        void Start()
        {
            uni_object = gameObject.GetComponent<CUniversalObject>();
            if (!uni_object)
            {
                // Without a CUniversalObject the component removes itself, and none of its logic
                // runs.
                Destroy(this);
                return;
            }
            radar.transform.position = new Vector3(radar.transform.position.x, radar.transform.position.y, 200f);
        }

        public void buttonPress()
        {
            if (worker == null)
            {// add_worker state
                // A positive marker state makes the press do nothing. After OnMouseUp, a positive
                // state turns button_marker on.
                if(uni_object.getVMarkerState() > 0) // not now
                {
                    return;
                }
                uni_object.OnMouseUp();
                
                if (uni_object.getVMarkerState() > 0)
                {
                    button_marker.enabled = true;
                }
            }
            else
            {// stop worker forcibly
                // Stops both radar coroutines before the worker is released; enableRadar(false)
                // then only clears the flag.
                StopAllCoroutines();

                button_image.color = CommonIncludes.ConvertColor(160, 160, 160, 180);
                button_marker.enabled = true;

                enableRadar(false);
                uni_object.finishWorking(worker);
                // Clearing the worker lets Update pick up the object's next first worker.
                worker = null;

                if (button_image.transform.parent.GetComponent<ButtonBubble>())
                {
                    button_image.transform.parent.GetComponent<ButtonBubble>().Title = "add_worker";
                }
            }
        }

        void Update()
        {
            // The worker is polled every frame only while the radar is off. Once it is on, this
            // block no longer overwrites the worker.
            if (!radar_enabled)
            {
                worker = uni_object.getFirstWorker();
                if (worker)
                {
                    enableRadar(true);

                    button_marker.enabled = false;
                    button_image.color = CommonIncludes.ConvertColor(255, 255, 255, 255);

                    if (button_image.transform.parent.GetComponent<ButtonBubble>())
                    {
                        button_image.transform.parent.GetComponent<ButtonBubble>().Title = "stop_working";
                    }
                }
            }
        }

        void enableRadar(bool b)
        {
            // Repeated calls with the same value return here, so duplicate coroutines are never
            // started.
            if (radar_enabled == b) return;
            radar_enabled = b;

            if (radar_enabled)
            {
                StartCoroutine(searchTarget());
                StartCoroutine(consider());

                // The bonus is applied once per bonfire; without this flag each re-enable would
                // multiply again. For example, radius 2 with a bonus of 1.5 becomes 3 and stays 3.
                if (!first_time_enabled)
                {
                    first_time_enabled = true;
                    ((CircleCollider2D)radar).radius *= CInGameBonus.bonfire_radius;

                    GameObject obj = CommonIncludes.getChildGameObject(gameObject, "fire_halo_new");
                    obj.transform.localScale *= CInGameBonus.bonfire_radius;
                }
            }
            else StopAllCoroutines();
        }

        IEnumerator searchTarget()
        {
            while (radar_enabled)
            {
                CEnemy target = getNextTarget();
                // Enemies are hit only while a worker is assigned.
                if (target != null && worker != null)
                {
                    target.HitEnemy(1000f);
                }
                yield return new WaitForSeconds(wait_radar_cooldown);
            }
        }

        CEnemy getNextTarget()
        {
            List<CEnemy> enemies_list = CEnemyController.Instance.getEnemiesInZone(radar);
            // Enemies a hero already targets are left alone; the first remaining enemy in list
            // order is chosen.
            enemies_list.RemoveAll(e => e.isTargetSetted(E_PEOPLE_TYPE.E_HERO));
            return (enemies_list.Count > 0) ? enemies_list[0] : null;
        }

        IEnumerator consider()
        {
            yield return new WaitForSeconds(1f);

            // The first charge comes one second after the radar starts. The loop continues while
            // the price can be paid, showing a negative income each second.
            while(CLevelController.Instance.EnoughAndConsiderPrice(new ResourceList(resource, resource_count)))
            {
                CLevelController.Instance.showIncomeText(resource, -resource_count, transform.position, false, string.Empty);
                yield return new WaitForSeconds(1f);
            }

            // When payment fails, buttonPress takes its stop branch, because the worker is set,
            // and releases the worker.
            if (worker)
            {
                buttonPress();
            }
        }
    }
}
