/*
 * Shows a pulsing placement circle at a template's position. It is green when the needed resources
 * exist and a hero can reach the place, otherwise red. Start clones the circle prefab, finds its
 * red and green sprites and subscribes to resource and road-danger changes. showCircle stores the
 * target, restarts the pulse and recolors; hideCircle stops the pulse. The running coroutine also
 * serves as the shown flag, because updateCircleColor does nothing while it is null.
 */
using UnityEngine;
using System.Collections;

namespace game {
    public class HitCircle : MonoBehaviour {
        public GameObject circle;
        private SpriteRenderer img_red;
        private SpriteRenderer img_green;
        private Coroutine move_coroutine;

        private ResourceList target_need_res;
        private int target_place_pos;

        void Start () {
            // creating
            circle = Instantiate(circle);
            img_red = CommonIncludes.getChildGameObject(circle, "red").GetComponent<SpriteRenderer>();
            img_green = CommonIncludes.getChildGameObject(circle, "green").GetComponent<SpriteRenderer>();
            circle.SetActive(false);
            // listeners
            CLevelController.Instance.OnResourceCountChange.AddListener(updateCircleColor);
            CLevelController.Instance.OnRoadDangerChange.AddListener(updateCircleColor);
        }

        /// <summary>
        /// A null _need always shows green; _place_pos is the place a hero must be able to reach.
        /// </summary>
        public void showCircle(GameObject template, ResourceList _need, int _place_pos = 0) {
            if (!template) 
                return;

            // check can by:
            target_need_res = _need;
            target_place_pos = _place_pos;

            // moving
            Transform c_transform = template.transform;
            circle.transform.position   = c_transform.position;
            circle.transform.localScale = c_transform.localScale;
            // Stopping the previous pulse keeps a single coroutine running. The new one starts
            // from the template scale set just above.
            if (move_coroutine != null)
                StopCoroutine(move_coroutine);
            circle.SetActive(true);
            move_coroutine = StartCoroutine(move());

            // colors
            updateCircleColor();
        }

        public void hideCircle() { 
            // stop coroutine
            if (move_coroutine != null)
                StopCoroutine(move_coroutine);
            // Cleared so that updateCircleColor skips recoloring while the circle is hidden.
            move_coroutine = null;

            circle.SetActive(false);
        }

        /// <summary>
        /// Loops until it is stopped. For one second x grows by 10% while y shrinks back from 110%,
        /// then the reverse, which makes a wobble.
        /// </summary>
        private IEnumerator move() {
            Transform c_transform = circle.transform;
            Vector3 start_scale = circle.transform.localScale;
            Vector3 max_scale = new Vector3(start_scale.x * 1.1f, start_scale.y*1.1f, start_scale.z);
            float max_time = 1f;
            float elapsed_time = 0;
            while (true) {
                elapsed_time = 0;
                while (elapsed_time < max_time)
                {
                    elapsed_time += Time.deltaTime;
                    float scale_x = Mathf.Lerp(start_scale.x, max_scale.x, elapsed_time / (max_time));
                    float scale_y = Mathf.Lerp(max_scale.y, start_scale.y, elapsed_time / (max_time));
                    c_transform.localScale = new Vector3(scale_x, scale_y, 1);
                    yield return new WaitForEndOfFrame();
                }
                elapsed_time = 0;
                while (elapsed_time < max_time)
                {
                    elapsed_time += Time.deltaTime;
                    float scale_x = Mathf.Lerp(max_scale.x, start_scale.x, elapsed_time / (max_time));
                    float scale_y = Mathf.Lerp(start_scale.y, max_scale.y, elapsed_time / (max_time));
                    c_transform.localScale = new Vector3(scale_x, scale_y, 1);
                    yield return new WaitForEndOfFrame();
                }
            }
        }

        private void updateCircleColor() {
            if (move_coroutine == null)
                return;
            if (target_need_res == null) {
                img_red.enabled = false;
                img_green.enabled = true;
            } else
            if (!(CLevelController.Instance.EnoughResources(target_need_res)&&CUnitController.Instance.UnitCanCome(target_place_pos, E_PEOPLE_TYPE.E_HERO))) {
                img_red.enabled = true;
                img_green.enabled = false;
            }
            else {
                img_red.enabled = false;
                img_green.enabled = true;
            }
        }
    }
}
