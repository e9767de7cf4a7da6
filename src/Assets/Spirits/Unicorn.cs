/*
 * A unicorn worker that patrols back and forth along the "unicorn" enemy path while scaring
 * workers in its radar zone. When the food object reaches ready_stage, it runs there and eats for
 * eat_timer seconds while a slider and food images show progress. It then finishes the food and
 * resumes patrol. After need_feed_times meals, the evil stage ends: its FightingWeapon turns on,
 * the food collider turns off, and arrival falls back to base worker behaviour.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class Unicorn : CWorker
    {
        public float eat_timer = 30;
        public int need_feed_times = 3;

        /// <summary>
        /// Set while heading to the food, so Arrived starts eating instead of continuing the
        /// patrol.
        /// </summary>
        private bool go_to_food = false;
        /// <summary>
        /// True from the run to the food until eating ends; while set, no workers are scared and no
        /// second trip starts.
        /// </summary>
        private bool eat_pause = false;

        CUniversalObject food_place;

        int feed_times = 0;

        /// <summary>
        /// Waypoint indices of the patrol path, filled in Start.
        /// </summary>
        List<int> evil_path;

        private bool isFirstUpdate = true;

        bool evil_stage = true;

        /// <summary>
        /// True during the 1.15 s micro_attack animation; it also keeps the unicorn from leaving
        /// for food during that time.
        /// </summary>
        bool aggro_enable = false;

        /// <summary>
        /// The first patrol target is index 1, so the path needs at least two points.
        /// </summary>
        private int moveIndex = 1;
        private int step = 1;

        new void Start()
        {
            base.Start();

            // Parse path:
            evil_path = new List<int>();
            List<Vector3> points = CEnemyController.Instance.getPathByName("unicorn");
            foreach (Vector3 v in points)
            {
                // use edge Collider2D in waypoints to correct search points (because path points could be far away of way)
                evil_path.Add(CWaypoins.Instance.getNearPoint(v, false));
            }
        }
        // Update is called once per frame
        new void Update()
        {
            // The first Update registers the unicorn as a hero, sets home to its position, finds
            // the food and starts the patrol; base.Update is skipped that frame.
            if (isFirstUpdate)
            {
                isFirstUpdate = false;
                CUnitController.Instance.AddHero(this);
                setHomePoint(transform.position);

                food_place = CLevelController.Instance.getUniObject("unicorn_food");

                moveTo(evil_path[moveIndex]);
                
                return;
            }

            if (evil_stage)
            {
                if (!eat_pause)
                    scaryWorkers();

                // The trip to the food starts only when the food is ready, no aggro animation is
                // playing and the unicorn is not already eating.
                if (food_place.config.getCurrentStage().StageName == "ready_stage" && !aggro_enable && !eat_pause)
                {
                    go_to_food = true;
                    eat_pause = true;
                    goRun(true);
                    playSound(LevelSounds.Instance.unicorn);
                    StateMashine.SetTrigger(trigerGoToWork);
                    // The target is the first child waypoint of the food object's place point.
                    moveTo(CWaypoins.Instance.points[food_place.getPlacePos()].childs[0].point_number);
                }
            }

            base.Update();
        }

        override protected void Arrived()
        {
            if (!go_to_food)
            {
                if(evil_stage)
                {
                    // Patrol bounces at both ends. For example, with 4 points the indices visited
                    // are 1, 2, 3, 2, 1, 0, 1: 4 becomes 2 with step -1, and -1 becomes 1 with
                    // step +1.
                    moveIndex += step;
                    if (moveIndex < 0)
                    {
                        moveIndex = 1;
                        step = -step;
                    }
                    else if (moveIndex >= evil_path.Count)
                    {
                        moveIndex = evil_path.Count-2;
                        step = -step;
                    }

                    moveTo(evil_path[moveIndex]);
                }
                else
                    base.Arrived();
            }
            else
                startEating();
        }

        // Start eating, pause and turn to food - show timing
        void startEating()
        {
            go_to_food = false;
            eat_pause = true;
            pauseMove(true);
            StateMashine.Play("eating", 1);
            nextDirection(food_place.transform.position, true);
            StartCoroutine(eatingProgress());
        }

        // eating pause, showing timing and changing food images
        IEnumerator eatingProgress()
        {
            float current_eat_timer = 0;
            // Starts at eat_timer, so the first image swap happens on the first frame.
            float next_image_timer = eat_timer;

            GameObject image_holder = CommonIncludes.getChildGameObject(food_place.gameObject, "main_image");
            Slider food_slider = CommonIncludes.getChildGameObject(food_place.gameObject, "timing").GetComponent<Slider>();
            food_slider.gameObject.SetActive(true);

            // Food images are children named 4, 3 and 2 under main_image. With eat_timer 30, the
            // image goes from 4 to 3 at once, from 3 to 2 after 10 s, and stays at 2.
            int current_image_ind = 4;

            while(current_eat_timer < eat_timer)
            {
                food_slider.value = current_eat_timer / eat_timer;
                current_eat_timer += Time.deltaTime;
                next_image_timer += Time.deltaTime;

                if (next_image_timer >= eat_timer / 3 && current_image_ind > 2)
                {
                    next_image_timer = 0;
                    CommonIncludes.getChildGameObject(image_holder.gameObject, current_image_ind.ToString()).GetComponent<SpriteRenderer>().enabled = false;
                    current_image_ind--;
                    CommonIncludes.getChildGameObject(image_holder.gameObject, current_image_ind.ToString()).GetComponent<SpriteRenderer>().enabled = true;
                }

                yield return new WaitForEndOfFrame();
            }
            food_slider.gameObject.SetActive(false);
            stopEating();
        }

        // Return to patrol. After enough feedings become friendly.
        void stopEating()
        {
            // Finishing the food lets its stage move on, so the ready check fails until it is
            // ready again.
            food_place.finishWorking(null);
            eat_pause = false;
            pauseMove(false);
            StateMashine.SetTrigger(ResetWorkingLayer);
            StateMashine.SetTrigger(trigerArivedHome);
            goRun(false);

            // The patrol resumes toward the same index the unicorn was heading to before the food
            // trip.
            moveTo(evil_path[moveIndex]);

            feed_times++;

            // For example, with need_feed_times 3, the third finished meal ends the evil stage,
            // after which Arrived defers to the base class.
            if (feed_times >= need_feed_times)
            {
                evil_stage = false;
                gameObject.GetComponent<FightingWeapon>().enabled = true;
                food_place.GetComponent<Collider2D>().enabled = false;
            }
        }

        // Keep people in patrol route
        void scaryWorkers()
        {
            List<CWorker> workers_list;
            workers_list = CUnitController.Instance.getWorkersInZone(radar_zone.bounds, true);
            // exclude workers from base place
            workers_list.RemoveAll(w => w.isWorkerScary());
            workers_list.RemoveAll(w => w.getTarget() ? (w.getTarget().Name == "unicorn_food") : false);
            workers_list.RemoveAll(w => w.GetComponent<WorkerUntouch>()? (w.GetComponent<WorkerUntouch>().untouch_enabled) : false);

            if (workers_list.Count > 0)
            {
                workers_list.ForEach(w => w.ScareMe(null, 0, -1, false));
                showAggroAnim();
            }
        }

        void showAggroAnim()
        {
            // Only one aggro animation runs at a time; workers are still scared by calls made
            // during the 1.15 s window.
            if (aggro_enable)
                return;

            aggro_enable = true;
            pauseMove(true);

            // Play sound:
            playSound(LevelSounds.Instance.unicorn);
            StateMashine.Play("micro_attack", 1);
            // and reset anim:
            StartCoroutine(CommonIncludes.doAfterSeconds(1.15f, () =>
            {
                aggro_enable = false;
                StateMashine.SetTrigger(ResetWorkingLayer);
                pauseMove(false);

            }));
        }
    }

}
