/*
 * A clickable level object that moves through the numbered stages in config. Each stage needs
 * resources, workers or elapsed time before it advances. LevelStart must run first: it collects
 * child markers and worker offsets, ties the object to its nearest waypoint, and starts a timer
 * stage at once. A click checks resources, worker supply and the path, then asks the unit
 * controller to send workers. startWorking puts each arriving worker into a slot and starts the
 * endWorkAfterTime coroutine, which ends in finishWorking. finishWorking advances
 * config.current_stage (to -1 after the last stage), updates the waypoint's danger flag and
 * notifies the level controller.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.UI;

namespace game
{
    public class CUniversalObject : MonoBehaviour
    {
        /// <summary>
        /// Stage number that finishWorking will switch to. startWorking, GoToNextStage and
        /// startIfTimingWork set it to current_stage + 1 before work ends.
        /// </summary>
        public int NextStage { get; set; }
        public string Name;
        [SerializeField]
        private string nameTitle;
        public bool offset_prev_place_pos;
        public CObjectConfig config;
        private Renderer rend;
        private AudioSource stage_sound;
        private HitImage main_image;
        private Transform ReachableMarkTransform;
        /// <summary>
        /// Number of V markers now enabled, which is also the number of worker slots already
        /// requested. showMarker_V keeps it between 0 and V_Markers.Count.
        /// </summary>
        private int current_V_marker_visible;
        private int worker_offset_point_number;
        private float stage_work_time;
        /// <summary>
        /// Workers that have started on the current stage. finishWorking sets it to 0, and
        /// resetObject sets it to 0 or lowers it.
        /// </summary>
        private int current_workers;
        private int endWorkCount;
        private Slider timing_slider;
        private Vector3 bubble_position;
        private GameObject bubble_pos_obj;
        private GameObject hit_template;
        private Coroutine work_coroutine;
        private string need_postfix_text = string.Empty;
        /// <summary>
        /// Renderers of marker_V, marker_V1, marker_V2 and so on, in that order. Entry n is shown
        /// for the (n+1)th requested worker.
        /// </summary>
        private List<Renderer> V_Markers = new List<Renderer>(1);
        /// <summary>
        /// World positions where workers stand. After LevelStart it always has at least one entry.
        /// </summary>
        private List<Vector3> Offsets = new List<Vector3>(1);
        /// <summary>
        /// Fixed ten slots. Slot i holds the worker filling entry i of the current stage's Workers
        /// array, or null.
        /// </summary>
        private CWorker[] arrivedWorkers = new CWorker[10];

        public int place_pos { get; private set; }
        public bool is_working_now { get; private set; }
        public int finished_stage_count { get; private set; }
        public string NameTitle { get {return nameTitle; } set { nameTitle = value; } }
        public string NeedPostfixText { set { need_postfix_text = value; } }
        public float current_work_time { get; private set; }
        public int getVMarkerState() { return current_V_marker_visible; }

        /// <summary>
        /// Seconds between progress polls in step-by-step work.
        /// </summary>
        private float need_sbs_timer = 0.33f;
        public float StepByStepTimer { set { need_sbs_timer = value; } }
        /// <summary>
        /// Must be called before any mouse handler or work method, because it fills the lists,
        /// place_pos and the sound source they use.
        /// </summary>
        public void LevelStart()
        {
            ReachableMarkTransform = transform.Find("reachable_mark");
            rend = GetComponent<Renderer>();
            stage_sound = gameObject.AddComponent<AudioSource>();
            main_image = gameObject.GetComponentInChildren<HitImage>(); 
            Vector3 offset = new Vector3(0, 0, 0);
            // The optional offset_point child shifts the spot used to find the waypoint away from
            // the pivot. only_free is false, so a dangerous waypoint can still become place_pos.
            if (CommonIncludes.getChildGameObject(gameObject, "offset_point"))
            {
                offset = CommonIncludes.getChildGameObject(gameObject, "offset_point").transform.localPosition;
            }
            place_pos = CWaypoins.Instance.getNearPoint(transform.position + offset, false);
            if (CommonIncludes.getChildGameObject(gameObject, "timing"))
            {
                timing_slider = CommonIncludes.getChildGameObject(gameObject, "timing").GetComponent<Slider>();
                timing_slider.gameObject.SetActive(false);
            }
            // Collects marker_V, then marker_V1, marker_V2 and so on until a name is missing, so a
            // gap in numbering ends the list. Each marker is moved 3 units back in z.
            GameObject marker = CommonIncludes.getChildGameObject(gameObject, "marker_V");
            int i = 1;
            while (marker)
            {
                marker.transform.position = new Vector3(marker.transform.position.x, marker.transform.position.y, marker.transform.position.z - 3.0f);
                V_Markers.Add(marker.GetComponent<Renderer>());
                marker = CommonIncludes.getChildGameObject(gameObject, "marker_V" + i.ToString());
                i++;
            }
            // Same naming chain for worker stand points. Positions are copied at start, so later
            // movement of these children is not reflected.
            GameObject offset_obj = CommonIncludes.getChildGameObject(gameObject, "offset");
            int j = 1;
            while (offset_obj)
            {
                Offsets.Add(offset_obj.transform.position);
                offset_obj = CommonIncludes.getChildGameObject(gameObject, "offset" + j.ToString());
                j++;
            }

            // Without offset children, workers stand on the object's waypoint, so Offsets[0] is
            // always valid for getFirstOffset and OnMouseUp.
            if (Offsets.Count == 0)
                Offsets.Add(CWaypoins.Instance.getPoint(place_pos).position);

            bubble_pos_obj = CommonIncludes.getChildGameObject(gameObject, "bubble_pos");
            bubble_position = bubble_pos_obj ? bubble_pos_obj.transform.position : transform.position;
            is_working_now = false;
            finished_stage_count = 0;
            current_work_time = 0.0f;
            hit_template = CommonIncludes.getChildGameObject(gameObject, "hit_template");

            // выводим объект над объектами, чтобы кнопка была доступна
            if (main_image && hit_template)
            {
                Vector3 oldp = hit_template.transform.position;
                // The push toward the viewer grows with the image's x rotation. For example, 30
                // degrees gives 30 * 0.01 + 0.1 = 0.4 units.
                float offset_z = main_image.transform.rotation.eulerAngles.x * 0.01f + 0.1f;
                hit_template.transform.position = new Vector3(oldp.x, oldp.y, oldp.z - offset_z);
            }

            // For a timer stage with no work time, this finishes the stage at once, before the
            // resource listener below is registered.
            startIfTimingWork();
            // Re-evaluates the bright or dark reachable star each time resource counts change.
            CLevelController.Instance.OnResourceCountChange.AddListener(SetReachableMarkBright);

            if (config.getCurrentStage() != null)
                setCurentDanger(config.getCurrentStage().danger);

            // Stage numbers count from 1 here. To rebuild the look of an object loaded
            // mid-sequence, EndInteraction is replayed for every earlier stage. For example,
            // current_stage 3 replays arr_stage[0] and arr_stage[1]. Math.Min stops the loop at
            // the last array entry when current_stage exceeds the array length.
            config.DefaultInteraction.Invoke();
            if (config.current_stage != 1 && config.current_stage != -1)
            {
                for (int k = 1, c = Math.Min(config.current_stage, config.arr_stage.Length); k < c; k++)
                    config.arr_stage[k - 1].interaction.EndInteraction.Invoke();
            }

            // Child canvases get the camera found by the name "Main Camera".
            var main_camera = GameObject.Find("Main Camera").GetComponent<Camera>();
            foreach(var canvas in GetComponentsInChildren<Canvas>())
            {
                canvas.worldCamera = main_camera; 
            }
        }

        public Vector3 getFirstOffset() { return Offsets[0]; }

        void OnMouseOver()
        {
            // Stage -1 means every stage is done.
            if (config.current_stage == -1)
                return;

            if(Input.GetMouseButtonUp(1))
            {
                rightClick();
            }

            // On multi-worker step-by-step stages the bubble is redrawn only when the step
            // component reports a changed need.
            if (config.getCurrentStage().Workers.Length > 1 && GetComponent<NeedStepByStep>() && GetComponent<NeedStepByStep>().needIsChanged())
            {
                ResourceList rl = GetComponent<NeedStepByStep>().getCurrentNeed();
                bubble_position = bubble_pos_obj ? bubble_pos_obj.transform.position : transform.position;
                BubbleInfo bubble_info = new BubbleInfo(NameTitle, bubble_position, rl, config.getCurrentStage().Incom.Resources);
                bubble_info.always_available = true;
                CLevelController.Instance.Bubble.ShowBubble(bubble_info);
            }
        }

        /// <summary>
        /// Does nothing until at least one worker has been requested.
        /// </summary>
        public void rightClick()
        {
            if (current_V_marker_visible == 0)
                return;

            // Some requested workers have not started yet. Non-parallel stages drop all their
            // targets, and parallel stages drop fewer.
            if (current_V_marker_visible > current_workers)
            {
                bool _all_targets = !config.getCurrentStage().isPapallelWorks;
                CUnitController.Instance.removeWorkerTarget(this, _all_targets);
            }
            else
            {
                // Once work is under way on a multi-worker stage, only the workers are withdrawn.
                // current_workers is read again after the call, so to_do_when_stop runs only if no
                // worker is left.
                if (config.getCurrentStage().Workers.Length > 1 && current_workers > 0)
                { // для степ-бай-степ ремувит только рабочих, но не дорогу
                    CUnitController.Instance.removeWorkerTarget(this, false);
                    if (GetComponent<NeedStepByStep>() && current_workers == 0)
                    {
                        GetComponent<NeedStepByStep>().to_do_when_stop.Invoke();
                    }
                }
            }

        }
        void OnMouseEnter()
        {
            if (CLevelController.Instance.isUIPanelVisible())
                return;

            Stage st = config.getCurrentStage();
            if (st == null)
                return;

            if (main_image)
            {
                // Hovering lightens the image to 140 grey, and OnMouseExit restores 128.
                Color new_base_color = CommonIncludes.ConvertColor(140, 140, 140, 128);// set image color
                main_image.SetBaseColor(new_base_color);
            }

            // Step-by-step multi-worker stages show the remaining need from NeedStepByStep, and
            // other stages show the full stage need.
            ResourceList needRes = (st.Workers.Length > 1 && GetComponent<NeedStepByStep>()) ? GetComponent<NeedStepByStep>().getCurrentNeed() : st.Need.Resources;

            bubble_position = bubble_pos_obj ? bubble_pos_obj.transform.position : transform.position;
            BubbleInfo bubble_info = new BubbleInfo(NameTitle, bubble_position, needRes, st.Incom.Resources, need_postfix_text);
            if (GetComponent<NeedStepByStep>())
                bubble_info.always_available = true;

            // While a single-worker job is already running, the bubble shows only the title, since
            // the price has been paid.
            if (current_work_time > 0 && st.Workers.Length <= 1)
            { // в процессе постройки
                CLevelController.Instance.Bubble.ShowBubble(new BubbleInfo(NameTitle, bubble_position), 0.25f, false);
            } else
            {
                CLevelController.Instance.Bubble.ShowBubble(bubble_info, 0.25f, false);
            }

            CLevelController.Instance.hit_circle.showCircle(hit_template, needRes, place_pos);


        }
        void OnMouseExit()
        {
            CLevelController.Instance.Bubble.hideBubble();
            CLevelController.Instance.hit_circle.hideCircle();

            if (main_image)
            {
                Color new_base_color = CommonIncludes.ConvertColor(128, 128, 128, 128);// reset image color
                main_image.SetBaseColor(new_base_color);
            }
        }
        public void OnMouseUp()
        {

            // Ignored while a UI panel is open, while clicks are blocked, or when isActive rejects
            // the stage.
            if (!isActive() || CLevelController.Instance.block_object_click)
                return;
            Stage st = config.getCurrentStage();
            if (st.not_press) // for testing stepbystep
                return;

            
            // The resource check below applies only before any work time has passed, because after
            // that the price is already taken.
            bubble_position = bubble_pos_obj ? bubble_pos_obj.transform.position : transform.position;
            // Check resources
            if (!(CLevelController.Instance.EnoughResources(st.Need.Resources))&& current_work_time==0)
            {
                ResourceList needRes = (st.Workers.Length > 1 && GetComponent<NeedStepByStep>()) ? GetComponent<NeedStepByStep>().getCurrentNeed() : st.Need.Resources;
                BubbleInfo bubble_info = new BubbleInfo(NameTitle, bubble_position, needRes, st.Incom.Resources);
                if (GetComponent<NeedStepByStep>()) {
                    bubble_info.always_available = true;
                }

                CLevelController.Instance.Bubble.ShowBubble(bubble_info, 0f, true);
                return;
            }

            // Timer stages (E_TIME) cannot be started by a click. With no unit of the needed type
            // the click is ignored, and only mercenaries get a bubble saying so.
            if (st.Workers.Length > 0) // if we need workers to do the job
            {
                // check type of workers
                if (st.Workers[0].workerType == E_PEOPLE_TYPE.E_TIME) // for Worker type E_TIME we don`t need to add Worker
                    return;
                if (CUnitController.Instance.getAllWarkersByType(st.Workers[0].workerType).Count == 0)
                {
                    if (st.Workers[0].workerType == E_PEOPLE_TYPE.E_MERCENARY )
                        CLevelController.Instance.Bubble.ShowBubble(new BubbleInfo("not_enough_mercenaries", bubble_position));
                    return;//All our workers are busy
                }

                if (!CUnitController.Instance.UnitCanCome(place_pos, st.Workers[0].workerType))
                {
                    //path is blocked
                    CLevelController.Instance.Bubble.ShowBubble(new BubbleInfo("road_blocked", bubble_position));
                    return;
                }
            }
            else
            {
                // Stages without workers advance at once, provided a hero can reach place_pos.
                if (CUnitController.Instance.UnitCanCome(place_pos, E_PEOPLE_TYPE.E_HERO))
                {
                    GoToNextStage();
                    CLevelController.Instance.hit_circle.hideCircle();
                }
                return;
            }

            // markers_count is the number of slots already requested, so the next worker wanted is
            // Workers[markers_count].
            int markers_count = current_V_marker_visible;
            if (st.isPapallelWorks) // Different types of workers
            {
                // Refuses when every slot is requested, or when the earlier slots of the same type
                // already use all units of that type. Example: Workers = [builder, builder] with
                // one builder unit and markers_count 1 gives 1 >= 1, so the click is ignored.
                if (markers_count >= st.Workers.Length || st.Workers.Take(markers_count).Count(w => w.workerType == st.Workers[markers_count].workerType) >= CUnitController.Instance.getAllWarkersByType(st.Workers[markers_count].workerType).Count)
                    return; // all the workers are used 

                CUnitController.Instance.addWorkerTarget(this, st.Workers[markers_count].workerType, Offsets[0], E_PEOPLE_TYPE.E_TIME);
            }
            else  // the same, single worker type, multivork - it is stepbystep but with 1 worker - unlock door example
            {
                // Non-parallel stages request every worker on the first click, all aimed at
                // Offsets[0]. Later clicks are ignored.
                if (markers_count > 0)
                    return;

                for (int i = 0; i < st.Workers.Length; i++)
                {
                    StageNeedWorker snw = st.Workers[i];
                    CUnitController.Instance.addWorkerTarget(this, snw.workerType, Offsets[0],E_PEOPLE_TYPE.E_TIME);
                }
            }
            // A single marker is added per click, even when the loop above requested several
            // workers.
            showMarker_V(true); // show workers needed indicator
            CLevelController.Instance.hit_circle.showCircle(hit_template, null, 0);

            // Single-worker stages pay the price when the first worker is requested. giveBackPrice
            // refunds under the same condition if the job is cancelled before any time passes.
            if (current_work_time == 0 && st.Workers.Length <= 1)
            { // проверяем, хватает ли ресурсов (только в первый раз) // crutch for delay of resource taking after unlock natives
                CLevelController.Instance.EnoughAndConsiderPrice(config.getCurrentStage().Need.Resources);
            }
            OnMouseExit();
        }

        /// <summary>
        /// Rejects negative stages, including the finished marker -1, and stage numbers beyond the
        /// array.
        /// </summary>
        bool isActive()
        {
            if (CLevelController.Instance.isUIPanelVisible())
                return false;
            if (config.current_stage < 0 || config.current_stage > config.arr_stage.Length)
                return false;
            return true;
        }
        public void showMarker_V(bool b)
        {
            // Showing enables the marker at index count, and hiding disables index count - 1.
            // Example: with 2 visible, hiding disables V_Markers[1] and leaves 1. An index out of
            // range changes nothing, and MarkerCounter hears only about additions.
            int index_of_markr = (b) ? current_V_marker_visible : current_V_marker_visible - 1;
            if (index_of_markr < 0 || index_of_markr >= V_Markers.Count)
                return;
            V_Markers[index_of_markr].enabled = b;
            current_V_marker_visible += (b) ? 1 : -1;
            if (current_V_marker_visible < 0)
                current_V_marker_visible = 0;
            if (b && GetComponent<MarkerCounter>())
            {
                GetComponent<MarkerCounter>().AddMarker();
            }
        }
        public void showMarker_X(bool b)
        {
            // The X marker is toggled only while fewer markers are shown than the stage has worker
            // slots.
            if (current_V_marker_visible >= config.getCurrentStage().Workers.Length)
                return;
            GameObject marker = CommonIncludes.getChildGameObject(gameObject, "marker_X");
            if (marker)
                marker.GetComponent<Renderer>().enabled = b;
        }
        /// <summary>
        /// Cancels pending or running work.
        /// </summary>
        public void resetObject(bool _all_targets = false, CWorker _worker = null)
        {
            Stage st = config.getCurrentStage();
            // Parallel stages remove one marker per call and free the leaving worker's slot if
            // that worker had arrived. Otherwise every marker and worker is cleared at once.
            if (_all_targets || !st.isPapallelWorks)
            {
                while (current_V_marker_visible > 0)
                    showMarker_V(false);
                current_workers = 0;
            }

            else
            {
                showMarker_V(false);
                if (_worker && current_workers > 0)
                {
                    int i = System.Array.IndexOf(arrivedWorkers, _worker);
                    if (i >= 0)
                    { // reset worker info for step by step
                        current_workers--;
                        arrivedWorkers[i] = null;
                    }
                }
            }
            // When no worker is left, it plays "stop" on every child animator, ends the timer,
            // clears the slots, refunds an unstarted price and silences the stage sound.
            // current_work_time is not reset, so a restarted job continues from the time already
            // done.
            if (current_workers == 0)
            {
                System.Array.ForEach(gameObject.GetComponentsInChildren<Animator>(), a => a.Play("stop")); // stop all anims
                if (work_coroutine != null)
                    StopCoroutine(work_coroutine);
                is_working_now = false;
                resetArrivedWorkers();
                giveBackPrice();
                resetSound();
            }
        }
        /// <summary>
        /// Records one arriving worker.
        /// </summary>
        public void startWorking(CWorker _worker)
        {
            current_workers++;
            Stage st = config.getCurrentStage();
            NextStage = config.current_stage + 1;

            // The worker takes the first empty slot whose required type matches its unit_type. On
            // multi-worker stages it is moved to the offset with that slot's index, if one exists.
            for (int i = 0; i < st.Workers.Length; i++)
            {
                if (arrivedWorkers[i] == null && st.Workers[i].workerType == _worker.unit_type)
                {
                    if(Offsets.Count > i && st.Workers.Length>1)
                        _worker.setCurrentPosition(Offsets[i]);
                    arrivedWorkers[i] = _worker;
                    if (st.isPapallelWorks)
                        _worker.SetWorkAnimation(st.Workers[i].Animation, st.WorkTime);
                    break;
                }
            }
            // Non-parallel stages wait until every slot is filled, then start all work animations
            // together. Parallel stages animate each worker as it arrives.
            if (!st.isPapallelWorks && current_workers < st.Workers.Length)
                return;
            if (!st.isPapallelWorks)
            { // set all objects to work animaton
                for (int i = 0; i < st.Workers.Length; i++)
                {
                    if (arrivedWorkers[i] != null)
                        arrivedWorkers[i].SetWorkAnimation(st.Workers[i].Animation, st.WorkTime);
                }
            }
            if (timing_slider)
                timing_slider.gameObject.SetActive(true);
            // The timer coroutine is started only when current_workers is exactly 1, so later
            // parallel arrivals join the running job instead of restarting it.
            if (current_workers == 1)
            {// начинаем, только если работа не была еще начата (для разных работников)
                if (work_coroutine != null)
                    StopCoroutine(work_coroutine);
                work_coroutine = StartCoroutine(endWorkAfterTime(_worker, st.WorkTime));
            }

            st.interaction.StartInteraction.Invoke(st.WorkTime);
        }
        /// <summary>
        /// Runs the current stage's work and ends in finishWorking, unless it is stopped or a step
        /// reports failure.
        /// </summary>
        IEnumerator endWorkAfterTime(CWorker worker, float workTime)
        {
            is_working_now = true;

            Stage Stage = config.getCurrentStage();
            // In step-by-step mode, progress comes from NeedStepByStep as a ratio for the current
            // worker count. It is polled every need_sbs_timer seconds, and a ratio of 1 or more
            // completes the work.
            if (Stage.Workers.Length > 1 && GetComponent<NeedStepByStep>())
            {
                NeedStepByStep step = GetComponent<NeedStepByStep>();
                CImageHolder img_holder = main_image.GetComponent<CImageHolder>();
                float work_ratio = step.getNextStep(current_workers);
                while (work_ratio < 1)
                {
                    if (timing_slider)
                    {
                        timing_slider.value = Mathf.Lerp(0f, 1f, work_ratio);
                    }

                    if (img_holder)
                    {
                        img_holder.switchImageByRatio(work_ratio);
                    }

                    yield return new WaitForSeconds(need_sbs_timer);


                    work_ratio = step.getNextStep(current_workers);

                    // A negative ratio withdraws all workers and exits without finishing the
                    // stage.
                    if (work_ratio < 0)
                    {
                        CUnitController.Instance.removeWorkerTarget(this, true);
                        yield break;
                    }
                }
                if (img_holder)
                {
                    img_holder.switchImageByRatio(1f);
                }
            }
            else
            {
                // In timed mode, frame time is added while the game is not paused. With
                // inc_work_speed on a stage with non-timer workers it is added twice, so a
                // 4-second job takes about 2 seconds.
                while (current_work_time < Stage.WorkTime)
                {
                    while (CLevelController.Instance.game_pause)
                        yield return null;
                    current_work_time += Time.deltaTime; // увеличиваем время работы
                    if (Stage.Workers.Length > 0 && CUnitController.Instance.inc_work_speed)
                        current_work_time += Stage.Workers[0].workerType != E_PEOPLE_TYPE.E_TIME ? Time.deltaTime : 0; // смотрим, для любого Worker'a, кроме E_TIME
                    if (timing_slider)
                    {
                        timing_slider.value = Mathf.Lerp(0f, 1f, current_work_time / Stage.WorkTime);
                    }
                    yield return new WaitForEndOfFrame();
                }
            }
            is_working_now = false;
            if (timing_slider)
                timing_slider.gameObject.SetActive(false);
            finishWorking(worker);
        }

        /// <summary>
        /// Shortens work time by delta_time, or lengthens it when delta_time is negative. The
        /// change applies to the named stage, or to every stage when the name is empty.
        /// </summary>
        public void reduceWorkTime(float delta_time, string stage_name = "")
        {
            if (config.getCurrentStage() == null)
                return;
            if (config.getCurrentStage().StageName == stage_name || stage_name == string.Empty)
            {// меняем проценты сделанной работы, если меняем время текущей работы
                // Keeps the fraction already done. Example: WorkTime 10, progress 5, delta 2 gives
                // (10 - 2) * 0.5 = 4, still half of the new 8 seconds.
                if (current_work_time > 0 && config.getCurrentStage().WorkTime != 0)
                    current_work_time = (config.getCurrentStage().WorkTime - delta_time) * (current_work_time / config.getCurrentStage().WorkTime);
            }

            if (stage_name != string.Empty)
                config.getStageByName(stage_name).WorkTime -= delta_time;
            else
                Array.ForEach(config.arr_stage, s => s.WorkTime -= delta_time);
        }

        /// <summary>
        /// Advances without workers or a timer, as for a stage with no worker slots.
        /// </summary>
        public void GoToNextStage()
        {
            NextStage = config.current_stage + 1;
            if (timing_slider)
                timing_slider.gameObject.SetActive(false);
            finishWorking(null);
        }
        /// <summary>
        /// Completes the current stage and moves to the stage given by NextStage.
        /// </summary>
        public void finishWorking(CWorker worker = null)
        {
            if (config.current_stage < 0)
                return;
            Stage st = config.getCurrentStage();
            is_working_now = false;
            finished_stage_count++;
            current_work_time = 0;
            if (work_coroutine != null)
            { // if worker stops work before timer end
                StopCoroutine(work_coroutine);
            }
            st.interaction.EndInteraction.Invoke();
            current_workers = 0;
            while (current_V_marker_visible > 0)
                showMarker_V(false);
            
            for (int i = 0; i < st.Workers.Length; i++)
            {
                // Each arrived worker is told to stop before the slots are cleared.
                if (arrivedWorkers[i])
                    arrivedWorkers[i].StopWorking(this);
            }
            endWorkCount++;
            resetArrivedWorkers();
            if (st.Workers.Length > 1)
                CUnitController.Instance.removeWorkerTarget(this, true); // remove one workers array but keep others
            if (st.AwardProgressName != string.Empty)
                CInGameAwards.Instance.addProgress(st.AwardProgressName);
            // Income flagged immediately comes from the stage just finished, because current_stage
            // has not changed yet.
            if (config.getCurrentStage().Incom.immediately)
                CLevelController.Instance.AddResource(config.getCurrentStage().Incom.Resources, transform.position);

            // Any stage number beyond the array means every stage is done, which is stored as -1.
            // The finished object clears danger on its waypoint and hides its reachable mark.
            if (NextStage > config.arr_stage.Length)
                NextStage = -1; //End
            config.current_stage = NextStage;
            endWorkCount = 0;
            if (config.current_stage == -1)
            {
                setCurentDanger(false);
                SetReachableMarkActiv(false);
            }
            else
                setCurentDanger(config.getCurrentStage().danger);
            // If the new stage is a timer stage with no work time, this calls back into
            // finishWorking. Several such stages then pass in one call, and changeStage is
            // reported for the innermost first.
            startIfTimingWork();
            CLevelController.Instance.changeStage(this);
        }
        private void startIfTimingWork()
        {
            Stage st = config.getCurrentStage();
            if (st == null)
                return;
            if (st.Workers.Length <= 0) // нет работников, инициатор - кликнул игрок
                return;
            // Only stages whose first worker type is E_TIME run on a timer without clicks or
            // workers.
            if (st.Workers[0].workerType != E_PEOPLE_TYPE.E_TIME) // инициатор - кликнул работник
                return;  // мы запускаем таймер при шаге СтейджТо
            NextStage = config.current_stage + 1;
            // A work time of zero or less finishes at once. Otherwise the coroutine is restarted
            // with no worker.
            if (st.WorkTime <= 0)
            {
                finishWorking(null);
            }
            else
            {
                if (timing_slider)
                    timing_slider.gameObject.SetActive(true);
                if (work_coroutine != null)
                { // if worker stops work before timer end
                    StopCoroutine(work_coroutine);
                }
                work_coroutine = StartCoroutine(endWorkAfterTime(null, st.WorkTime));

                st.interaction.StartInteraction.Invoke(st.WorkTime);
            }
        }
        private void resetArrivedWorkers()
        {
            for (int i = 0; i < arrivedWorkers.Length; i++)
            {
                arrivedWorkers[i] = null;
            }
        }

        public void setCurentDanger(bool isDanger)
        {
            CWaypoins.Instance.getPoint(place_pos).setDanger(isDanger);
            CLevelController.Instance.ChangeDanger(place_pos);
        }
        public void SetReachableMarkActiv(bool isActiv)
        {
            if (!ReachableMarkTransform)
            {
                return;
            }

            // The mark is never shown once the stage is -1.
            isActiv &= config.current_stage >= 0;
            ReachableMarkTransform.gameObject.SetActive(isActiv);
        }

        public void SetReachableMarkBright()
        {
            if (!ReachableMarkTransform)
            {
                return;
            }

            Stage st = config.getCurrentStage();
            if (st == null) return;

            bool enough_res = CLevelController.Instance.EnoughResources(st.Need.Resources);
            // Expects two children: child 0 is shown when resources are short, and child 1 when
            // they are enough.
            ReachableMarkTransform.GetChild(0).gameObject.SetActive(!enough_res); // dark star yellow
            ReachableMarkTransform.GetChild(1).gameObject.SetActive(enough_res); // bright star white
        }

        public int getPlacePos() { return place_pos; }
        private void giveBackPrice()
        {
            if (config.getCurrentStage() == null)
                return;
            // Refunds only when no work time has passed and the stage has at most one worker, the
            // same case in which OnMouseUp took the price.
            if (current_work_time == 0 && config.getCurrentStage().Workers.Length <= 1)
            {// returns resources if worker didn`t start work
                CLevelController.Instance.AddHidenResources(config.getCurrentStage().Need.Resources); //  add resources not affected by bonuses
            }
        }
        /// <summary>
        /// Adds the stage income after the level's all-income bonus, then empties the stage's
        /// income list.
        /// </summary>
        public void AddAllIncome()
        {
            ResourceList incomeRessources = config.getCurrentStage().Incom.Resources;
            incomeRessources = CLevelController.Instance.UseAllIncomeResourcesBonus(incomeRessources);

            CLevelController.Instance.AddHidenResources(incomeRessources);

            config.getCurrentStage().Incom.Resources.Clear();
        }

        public void resetSound()
        {
            if (stage_sound.isPlaying)
            {
                stage_sound.Stop();
            }
        }
        public void StartSound(AudioClip clip, float time)
        {
            // No sound starts while the game is paused or when the source is missing.
            if (!stage_sound || CLevelController.Instance.game_pause)
            {
                return;
            }
            CSoundManager.StartSound(this, stage_sound, clip, time);
        }
        public void StartSound(AudioClip clip)
        {
            StartSound(clip, 0f);
        }
        public void StartLoopSound(AudioClip clip)
        {
            // Looping is a very long duration passed to CSoundManager.
            StartSound(clip, 100000f);
        }

        /// <summary>
        /// Returns false when the object has no enabled 2D collider.
        /// </summary>
        public bool pointInObjectColliderZone(Vector3 pos)
        {
            Collider2D thisCollider = GetComponent<Collider2D>();
            if (!thisCollider) return false;
            if (thisCollider.enabled == false) return false;

            if (thisCollider.OverlapPoint(pos))
            {
                return true;
            }
            return false;
        }

        public void addObjectiveSprite(Sprite objective_sprite)
        {
            CLevelController.Instance.AddHidenResources(objective_sprite);
        }

        /// <summary>
        /// Every object named "food_field" gets its "cooldown" stage 20 seconds longer when b is
        /// true, and 20 seconds shorter when b is false.
        /// </summary>
        public static void setDroughtWeather(bool b)
        {
            float delta_time = 20f;
            foreach (CUniversalObject f in CLevelController.Instance.objects_list.FindAll(f => f.Name == "food_field"))
            {
                f.reduceWorkTime((b) ? -delta_time : delta_time, "cooldown");
            }
        }

        /// <summary>
        /// Drought lengthens or shortens food_field cooldowns by 20 seconds and toggles their
        /// drought_effect child. Dust adds or removes 10 seconds of YankeeBuilding work_timer,
        /// toggles dust_effect, and turns the timer fill red, or back to green when it ends.
        /// </summary>
        public static void setWeatherEffect(E_WEATHER_TYPE w_type, bool b)
        {
            if (w_type == E_WEATHER_TYPE.DROUGHT)
            {
                float delta_time = 20f;
                List<CUniversalObject> list = CLevelController.Instance.objects_list.FindAll(f => f.Name == "food_field");
                list.ForEach(    f =>
                {
                    f.reduceWorkTime((b) ? -delta_time : delta_time, "cooldown");
                    GameObject drought = CommonIncludes.getChildGameObject(f.gameObject, "drought_effect");
                    if (drought)
                        drought.SetActive(b);
                    }
                );
            }
            else if (w_type == E_WEATHER_TYPE.DUST)
            {
                float delta_build_time = 10f;
                List<CUniversalObject> list = CLevelController.Instance.objects_list.FindAll(d => d.GetComponent<YankeeBuilding>() != null);
                list.ForEach(bld => {
                    bld.GetComponent<YankeeBuilding>().work_timer += (b) ? delta_build_time : -delta_build_time;
                    GameObject dust = CommonIncludes.getChildGameObject(bld.gameObject, "dust_effect");
                    if (dust)
                        dust.SetActive(b);
                    Color new_color = CommonIncludes.ConvertColor(78, 253, 101, 255);
                    Color new_base_color = Color.red;

                    CommonIncludes.getChildGameObject(bld.GetComponent<YankeeBuilding>().timing_slider.gameObject, "Fill").GetComponent<Image>().color = (b) ? new_base_color : new_color;
                }
                );
            }
        }
        /// <summary>
        /// Returns the worker in the lowest filled slot, or null.
        /// </summary>
        public CWorker getFirstWorker() {
            foreach (CWorker w in arrivedWorkers)
                if (w != null)
                    return w;
            return null;
        }
        /// <summary>
        /// Counts the filled slots among all ten.
        /// </summary>
        public int getArrivedWorkersCount() {
            int count = 0;
            foreach (CWorker w in arrivedWorkers)
                if (w != null)
                    count++;
            return count;
        }
    }
}
