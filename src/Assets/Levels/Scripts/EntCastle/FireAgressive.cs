/*
 * While the object has a current stage, scares every worker inside the radar each frame. When any
 * are present, it invokes attack_interaction at most once per interaction_pause seconds. A
 * fire_timing slider shows time accumulated while the radar is enabled. When that reaches
 * max_time, the timer restarts, and an object in the "active" stage finishes working. Once the
 * config has no current stage, the component disables itself. BlockingYankeeBuilding empties a
 * building of its workers.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace game
{
    public class FireAgressive : MonoBehaviour
    {
        public Collider2D radar;
        public float max_time = 30;
        public float interaction_pause = 1;
        public UnityEvent attack_interaction;

        CUniversalObject uni_object;
        float elapsed_time = 0;
        GameObject fire_timing;

        /// <summary>
        /// Cleared after each attack_interaction and set back after interaction_pause seconds. For
        /// example, with a pause of 1, workers staying in the radar fire the event at most once a
        /// second.
        /// </summary>
        bool interaction_active = true;

        // Use this for initialization
        void Start()
        {
            uni_object = gameObject.GetComponent<CUniversalObject>();
            // Removes this component when the object has no CUniversalObject.
            if (uni_object == null)
                Destroy(this);

            // Falls back to the object's own Collider2D as the scare zone.
            if (radar == null)
                radar = gameObject.GetComponent<Collider2D>();

            fire_timing = CommonIncludes.getChildGameObject(gameObject, "fire_timing");
        }

        // Update is called once per frame
        void Update()
        {
            if (uni_object.config.getCurrentStage() != null)
            {
                if (radar.enabled)
                {
                    // get workers and scare them:
                    List<CWorker> workers = CUnitController.Instance.getWorkersInZone(radar, true);
                    workers.ForEach(_w =>
                    {
                        _w.GetComponent<CWorker>().ScareMe(null, 0, -1, true);
                    });
                    if (workers.Count > 0 && interaction_active)
                    {
                        attack_interaction.Invoke();

                        interaction_active = false;
                        StartCoroutine(CommonIncludes.doAfterSeconds(interaction_pause, () =>
                        {
                            interaction_active = true;
                        }));
                    }
                }

                // fire timer
                if (fire_timing)
                {
                    // Time adds up only while the radar is enabled. For example, with max_time 30
                    // the slider reads 0.5 after 15 s of enabled radar.
                    if (radar.enabled)
                        elapsed_time += Time.deltaTime;
                    fire_timing.GetComponent<Slider>().value = elapsed_time / max_time;
                    if (elapsed_time >= max_time)
                    {
                        // The timer restarts at max_time in any stage, but only the active stage
                        // is finished.
                        elapsed_time = 0;
                        if (uni_object.config.getCurrentStage().StageName == "active")
                            uni_object.finishWorking(null);
                    }
                }
            }
            else
            {
                enabled = false;
            }
        }

        /// <summary>
        /// Sends the building's workers out and removes the building as a worker target in the unit
        /// controller.
        /// </summary>
        public void BlockingYankeeBuilding(YankeeBuilding build)
        {
            // Send out people out of build
            build.resetAllWorkers();
            CUnitController.Instance.removeWorkerTarget(build.GetComponent<CUniversalObject>(), true);
        }
    }
}
