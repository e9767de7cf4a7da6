/*
 * Moves a deer between two bases and shows the resources it leaves behind. GoToNextBase shows the
 * resource set of the base that is current, hides the other set and flips the current base. Three
 * seconds later it reveals the canvas and restarts the timing slider of the newly current base.
 * Three CollectSingleResource calls then re-enable that base's collider and push it into its end
 * stage. Awake hides both resource sets and copies the two timers into both bases' stage configs,
 * so it must run before the timers matter.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace game
{
    /// <summary>
    /// Logic for deer behaviour. When one bases restored deer is make actions: 
    /// 1. Run and wait
    /// 2. Other base restored
    /// 3. Collect resources behind
    /// </summary>
    public class Deer : MonoBehaviour
    {
        /// <summary>
        /// Either base may be unassigned; every use checks for it first.
        /// </summary>
        public CUniversalObject Base1;
        public CUniversalObject Base2;
        /// <summary>
        /// EnablePointResources ignores a null list.
        /// </summary>
        public List<CUniversalObject> Point1Resources;
        public List<CUniversalObject> Point2Resources;

        /// <summary>
        /// Copied into both bases' wait_stage and craft_stage WorkTime only in Awake, so later
        /// changes to these fields have no effect.
        /// </summary>
        public float CdTimer = 10;
        public float CraftTimer = 1.5f;

        /// <summary>
        /// Counts CollectSingleResource calls and goes back to zero at three.
        /// </summary>
        int collectedResources = 0;
        /// <summary>
        /// Selects the current base; each GoToNextBase flips it.
        /// </summary>
        bool firstBaseActive = true;

        private void Awake()
        {
            EnablePointResources(Point1Resources, false);
            EnablePointResources(Point2Resources, false);

            if (Base1)
            {
                Base1.config.getStageByName("wait_stage").WorkTime = CdTimer;
                Base1.config.getStageByName("craft_stage").WorkTime = CraftTimer;
            }
            if (Base2)
            {
                Base2.config.getStageByName("wait_stage").WorkTime = CdTimer;
                Base2.config.getStageByName("craft_stage").WorkTime = CraftTimer;
            }
        }

        public void GoToNextBase()
        {
            // Shows the set of the base that is current before the flip. For example, with
            // firstBaseActive true, Point1Resources appear, Point2Resources hide, and Base2
            // becomes current.
            var pointActive = firstBaseActive ? Point1Resources : Point2Resources;
            var pointDeactive = firstBaseActive ? Point2Resources : Point1Resources;

            EnablePointResources(pointActive, true);
            EnablePointResources(pointDeactive, false);
            firstBaseActive = !firstBaseActive;

            // The base is read when the delegate runs, so it is the newly current one; its slider
            // restarts from zero.
            StartCoroutine(CommonIncludes.doAfterSeconds(3, delegate
            {
                var b = firstBaseActive ? Base1 : Base2;
                if (b != null)
                {
                    CommonIncludes.getChildGameObject(b.gameObject, "canvas").GetComponent<Canvas>().enabled = true;

                    GameObject timing = CommonIncludes.getChildGameObject(b.gameObject, "timing");
                    timing.GetComponent<UnityEngine.UI.Slider>().value = 0;
                    timing.SetActive(true);
                }
            }));
        }

        public void CollectSingleResource()
        {
            ++collectedResources;

            // The third call completes the set. For example, three calls with Base2 current enable
            // its collider, set end_stage and advance it, and the counter starts over.
            if (collectedResources >= 3)
            {
                collectedResources = 0;

                CUniversalObject b = firstBaseActive ? Base1 : Base2;
                if (b != null)
                {
                    b.GetComponent<Collider2D>().enabled = true;
                    b.config.setStageByName("end_stage");
                    b.GoToNextStage();
                }
            }
        }
        void EnablePointResources(IEnumerable<CUniversalObject> pointRes, bool b)
        {
            if (pointRes == null)
                return;
            foreach (var res in pointRes)
            {
                // Every resource is reset to default_stage whether it is being shown or hidden;
                // its collider and main_image sprite follow b.
                res.config.setStageByName("default_stage");
                res.GetComponent<Collider2D>().enabled = b;
                CommonIncludes.getChildGameObject(res.gameObject, "main_image").GetComponent<SpriteRenderer>().enabled = b;

                // Shown resources grow from scale 0 to 1 over a random 0.1–0.4 s, so they pop in
                // out of step.
                if(b)
                    StartCoroutine(CommonIncludes.universalTimeLerp(0, 1, Random.Range(0.1f, 0.4f), delegate (float f)
                    {
                        res.transform.localScale = new Vector3(f, f, f);
                    }));
            }
        }
    }
}
