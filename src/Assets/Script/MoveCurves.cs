/*
 * Static coroutines that move a Transform from its current position to a target at a given speed.
 * Each takes distance divided by speed as its duration and snaps exactly onto the target at the
 * end; callers must run them with StartCoroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace game {
    public class MoveCurves : MonoBehaviour
    {
        public static IEnumerator Parabola(Transform obj, Vector3 endPosition, float speed)
        {
            Vector3 Horizontal = endPosition - obj.position;
            Vector3 Vertical = new Vector3(0f, 0.8120834f, -0.5835414f);
            Vertical *= Horizontal.magnitude;
            Vector3 startPosition = obj.position;
            float fullTime = Horizontal.magnitude / speed;
            float t = 0;
            while (t < 1f)
            {
                // The arc term is 0 at t=0 and t=1 and peaks at 0.25 at t=0.5, so the offset along
                // Vertical, scaled by the distance, vanishes at both ends.
                float y = -(t - 0.5f) * (t - 0.5f) + 0.25f;
                obj.position = startPosition + Horizontal * t + Vertical * y;
                yield return null;
                t += Time.deltaTime / fullTime;
            }
            obj.position = startPosition + Horizontal;
        }

        public static IEnumerator Line(Transform obj, Vector3 endPosition, float speed)
        {
            Vector3 Horizontal = endPosition - obj.position;
            Vector3 startPosition = obj.position;
            float fullTime = Horizontal.magnitude / speed;
            float t = 0;
            while (t < 1f)
            {
                t += Time.deltaTime / fullTime;
                obj.position = startPosition + Horizontal * t;
                yield return null;
            }
            obj.position = startPosition + Horizontal;
        }
    }
}
