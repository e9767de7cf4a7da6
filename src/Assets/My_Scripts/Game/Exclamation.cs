/*
 * Fires enable_events and disable_events for an indicator according to live conditions. Resource
 * monitoring checks whether the current stage's needed resources are available. Path monitoring
 * checks whether the waypoint path from the nearest point to point 0 is free of danger, with the
 * path refreshed every 1.2 to 1.6 seconds. single_time_show_switcher records which event fired
 * last, so monitoring fires each event only when the result changes. Nothing is evaluated for 0.1
 * seconds after Start, and then disable_events fires once as the starting state.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using System.Collections;
using System.Collections.Generic;

namespace game
{
    public class Exclamation : MonoBehaviour
    {
        public bool path_monitoring = false;
        public bool resource_monitoring = true;
        public bool active = true;

        public UnityEvent enable_events;
        public UnityEvent disable_events;

        bool single_time_show_switcher = false;
        bool start_pause = true;

        CUniversalObject uni_object;
        List<int> path;
        int place_pos;

        void Start()
        {
            uni_object = gameObject.GetComponent<CUniversalObject>();
            // The component removes itself only when resource monitoring needs a CUniversalObject
            // that is absent; path-only monitoring works without one.
            if (!uni_object && resource_monitoring == true)
            {
                Destroy(this);
                return;
            }
            
            if(path_monitoring == true)
            {
                Vector3 vec = new Vector3(0, 0);
                // An optional child named "offset_point" shifts the position used to find the
                // nearest waypoint.
                if (CommonIncludes.getChildGameObject(gameObject, "offset_point"))
                {
                    vec = CommonIncludes.getChildGameObject(gameObject, "offset_point").transform.localPosition;
                }
                place_pos = CWaypoins.Instance.getNearPoint(transform.position + vec, false);
                path = CWaypoins.Instance.getPath(place_pos, 0);
                StartCoroutine(updatePath());
            }

            StartCoroutine(CommonIncludes.doAfterSeconds(0.1f, delegate 
            {
                disable_events.Invoke();
                start_pause = false;
            }));
        }

        public void activate(bool b)
        {
            active = b;
            if(b == true)
            {
                // Without monitoring, the first activate(true) fires enable_events, and a repeated
                // activate(true) only clears the flag. With monitoring on, clearing the flag lets
                // Update fire enable_events again on the next passing check.
                if(resource_monitoring == false && path_monitoring == false && single_time_show_switcher == false)
                {
                    enable_events.Invoke();
                    single_time_show_switcher = true;
                }
                else
                {
                    single_time_show_switcher = false;
                }
                
            }
            else
            {
                // disable_events fires only if enable_events was the last event fired.
                if(single_time_show_switcher == true)
                {
                    disable_events.Invoke();
                }
                single_time_show_switcher = false;
            }
        }

        void Update()
        {
            if (start_pause)
            {
                return;
            }

            if (active == true)
            {
                if (resource_monitoring == true || path_monitoring == true)
                {
                    bool enough = false;
                    
                    if (resource_monitoring == true)
                    {
                        Stage st = uni_object.config.getCurrentStage();
                        // With no current stage, the indicator deactivates, firing disable_events
                        // if needed. It is not checked again until activate(true) is called.
                        if(st == null)
                        {
                            activate(false);
                            return;
                        }

                        if (CLevelController.Instance.EnoughResources(st.Need.Resources))
                        {
                            enough = true;
                        }
                    }

                    if(path_monitoring == true)
                    {
                        // The path result is combined with the resource result, or stands alone
                        // when resources are not monitored; -1 from isRoadDangerIndex means no
                        // danger. For example, resources short gives false whatever the path.
                        enough = (enough || resource_monitoring == false) && CWaypoins.Instance.isRoadDangerIndex(path) == -1;
                    }

                    if (enough)
                    {
                        if (single_time_show_switcher == false)
                        {
                            single_time_show_switcher = true;
                            enable_events.Invoke();
                        }
                    }
                    else
                    {
                        if (single_time_show_switcher == true)
                        {
                            single_time_show_switcher = false;
                            disable_events.Invoke();
                        }
                    }
                }
            }
        }

        IEnumerator updatePath()
        {
            // The loop ends at its next wake after path_monitoring turns false, for example after
            // resetEvents.
            while (path_monitoring)
            {
                yield return new WaitForSeconds(UnityEngine.Random.Range(1.2f, 1.6f));
                path = CWaypoins.Instance.getPath(place_pos, 0);
            }
        }

        /// <summary>
        /// Returns to resource-only monitoring, and fires disable_events even if enable_events
        /// never fired.
        /// </summary>
        public void resetEvents()
        {
            active = true;
            resource_monitoring = true;
            path_monitoring = false;
            single_time_show_switcher = false;
            disable_events.Invoke();
        }
    }
}
