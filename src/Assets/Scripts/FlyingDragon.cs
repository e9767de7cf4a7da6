/*
 * Plays a list of DragonEvent steps on a dragon body, one after another. startEvents launches the
 * first step's Move coroutine. Update watches that step's Complete flag and starts the next step
 * in turn. After the last step, it either restores the body's starting pose and starts again when
 * looping, or stops. Each step can fly the body between two points while turning it toward the
 * target, then play an end animation and fire events around a wait.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace game
{
    [System.Serializable]
    public class DragonEvent
    {
        public GameObject from;
        public GameObject to;
        public string start_anim;
        public string end_anim;
        public float fly_timer;
        public UnityEvent before_wait_event;
        public float wait_timer;
        public UnityEvent end_event;

        /// <summary>
        /// Read by FlyingDragon.Update to advance; Move sets it only when it ends.
        /// </summary>
        bool complete = false;

        public bool Complete { get { return complete; } }

        public IEnumerator Move(GameObject body, Quaternion default_rotation)
        {
            // An event with no flight and no wait completes at once, without animations or events.
            if (fly_timer == 0 && wait_timer == 0)
            {
                complete = true;
                yield break;
            }

            complete = false;

            Animator anim = body.GetComponentInChildren<Animator>();

            float current_timer = 0;

            // The flight needs both a positive fly_timer and a target; otherwise only the end
            // animation, the events and the wait run.
            if (fly_timer > 0 && to != null)
            {
                if (start_anim != string.Empty)
                {
                    anim.Play(start_anim);
                }

                // When from is missing, the flight starts where the body is now.
                Quaternion end_rotation = CPeople.getDirection(from != null ? from.transform.position : body.transform.position, to.transform.position, default_rotation);
                Quaternion start_rotation = body.transform.rotation;
                // The body turns toward the target only during the first 0.3 s of the flight. For
                // example, at 0.15 s it is halfway turned.
                float rotate_time = 0.3f;

                Vector3 from_pos = from != null ? from.transform.position : body.transform.position;
                Vector3 to_pos = to.transform.position;

                // The loop ends once elapsed time passes fly_timer, so the last position set is
                // interpolated just short of to_pos.
                while (current_timer < fly_timer)
                {
                    // perspective changing
                    Vector3 next_pos = Vector3.Lerp(from_pos, to_pos, current_timer / fly_timer);
                    // z is recomputed from y each frame as y * CPeople.angle - 3.
                    next_pos.z = (next_pos.y) * CPeople.angle - 3;
                    body.transform.position = next_pos;

                    if (current_timer <= rotate_time)
                        body.transform.rotation = Quaternion.Lerp(start_rotation, end_rotation, current_timer / rotate_time);

                    current_timer += Time.deltaTime;
                    yield return new WaitForEndOfFrame();
                }
            }

            current_timer = 0;
            if (end_anim != string.Empty)
                anim.Play(end_anim);
            if (before_wait_event != null)
                before_wait_event.Invoke();

            // Waits wait_timer seconds between before_wait_event and end_event.
            yield return new WaitForSeconds(wait_timer);

            if (end_event != null)
                end_event.Invoke();

            complete = true;
            yield break;
        }

    }

    public class FlyingDragon : MonoBehaviour
    {
        public GameObject dragon_body;
        public List<DragonEvent> Events;

        public bool looping = true;

        /// <summary>
        /// -1 means not started; Update does nothing until startEvents sets it to 0.
        /// </summary>
        int current_event = -1;
        Quaternion start_rotation;
        Vector3 start_position;

        // Use this for initialization
        void Start()
        {
            start_rotation = dragon_body.transform.rotation;
            start_position = dragon_body.transform.position;
        }

        public void startEvents()
        {
            if (Events.Count <= 0)
                return;
            current_event = 0;
            StartCoroutine(Events[current_event].Move(dragon_body, start_rotation));
        }

        // Update is called once per frame
        void Update()
        {
            if (current_event < 0 || current_event >= Events.Count)
                return;

            // Polled each frame, so the next event starts in the frame after the previous one
            // completes.
            if (Events[current_event].Complete)
            {
                current_event++;
                if (current_event < Events.Count)
                    StartCoroutine(Events[current_event].Move(dragon_body, start_rotation));
                else
                    if (looping)
                    {
                        // Looping restores the start pose first, so a first event without from
                        // begins at the original position.
                        setDefaultValues();
                        startEvents();
                    }
            }
        }

        void setDefaultValues()
        {
            dragon_body.transform.rotation = start_rotation;
            dragon_body.transform.position = start_position;
        }

    }
}
