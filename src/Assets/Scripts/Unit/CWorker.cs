/*
 * Runs a worker unit that drives an Animator on its "image" child on top of the movement it
 * inherits from CPeople. addTarget sends it to a target. Arrived then calls target.startWorking,
 * and StopWorking pulls the target's income into a bag and heads home, where Arrived deposits the
 * bag through CLevelController. Two coroutines started in Start handle idle behaviour: updateRelax
 * alternates between pausing and walking, and updateInvisible sends a visible, free worker home to
 * hide. Enemy calls (ScareMe, takeCaptiveMe, confuseMe) set isScary and detach the target through
 * CUnitController until a scary timer or liberateMe clears it. Many entry points end by calling
 * resetRelaxTimer and resetInvisibleTimer so both idle timers start over.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;


namespace game
{
    public class CWorker : CPeople
    {
        /// <summary>
        /// Trigger and state hashes are computed once with Animator.StringToHash; each string must
        /// match an Animator parameter or state name exactly, or SetTrigger and the hash
        /// comparisons silently do nothing.
        /// </summary>
        public readonly static int trigerGoToWork     = Animator.StringToHash("GoToWork");
        public readonly static int trigerResetTask    = Animator.StringToHash("ResetTask");
        public readonly static int trigerFinishWork   = Animator.StringToHash("FinishWork");
        public readonly static int trigerFinishWorkWithBag = Animator.StringToHash("FinishWorkWithBag");
        public readonly static int trigerEnemyHit     = Animator.StringToHash("EnemyHit");
        public readonly static int trigerEnemyMagick  = Animator.StringToHash("EnemyMagick");
        public readonly static int trigerArived       = Animator.StringToHash("Arived");
        public readonly static int trigerArivedHome = Animator.StringToHash("ArivedHome");
        public readonly static int trigerKill         = Animator.StringToHash("Kill");
        public readonly static int trigerEnemyFree    = Animator.StringToHash("EnemyFree");
        public readonly static int trigerWin          = Animator.StringToHash("Win");
        public readonly static int trigerFight = Animator.StringToHash("Fight");
        public readonly static int trigerGoToFight = Animator.StringToHash("GoToFight");
        public readonly static int trigerStopFight = Animator.StringToHash("StopFight");
        /// <summary>
        /// stateGoBack and stateInHome are the only layer-0 states in which isFreeState can report
        /// the worker as free.
        /// </summary>
        public readonly static int stateGoBack        = Animator.StringToHash("GoBack"); // main move state
        public readonly static int stateInHome        = Animator.StringToHash("InHome"); // main idle state
        /// <summary>
        /// Used as a trigger here, while tryToScare and problemIsSolved test for the state by its
        /// name "PauseWait".
        /// </summary>
        public readonly static int PauseWait    = Animator.StringToHash("PauseWait"); // block state
        public readonly static int ResetWorkingLayer  = Animator.StringToHash("ResetWorkingLayer"); //worker state mashine sBrain

        /// <summary>
        /// When true, the worker wanders between random free waypoints instead of standing still,
        /// and setSpeed leaves its walking speed alone while it is free.
        /// </summary>
        public bool walking_wait_state = false;
        /// <summary>
        /// Forces addTarget to pass a NaN vector instead of the caller's offset, the same as a
        /// target with offset_prev_place_pos set.
        /// </summary>
        public bool always_prev_pos_offset = false;

        [SerializeField]
        protected float walk_speed;
        /// <summary>
        /// Derived in Start and setSpeed as a base speed plus CInGameBonus.getBonusSpeed; used for
        /// tasks, carrying a bag and panic runs.
        /// </summary>
        protected float run_speed;
        public float bonus_speed_percent = 0;
        public float idle_after_work_time;
        public Vector2 relax_timer_range = new Vector2(0,0);
        /// <summary>
        /// Set when updateInvisible has sent the worker home to hide; while set, the visibility
        /// timer stops counting and Arrived hides the worker at home.
        /// </summary>
        bool home_target_setted = false;
        protected float current_relax_timer = 0;
        protected float current_visible_timer =0;
        protected bool sit_down_enabled = false;
        public bool invisible_wait_state = true;
        public float relax_sit_timer = 8;
        public float invisible_timer = 5;
        public E_PEOPLE_TYPE unit_type;
        protected CUniversalObject target;
        CUniversalObject last_target;
        /// <summary>
        /// Readonly and initialised true, so GetResoursesFromTarget stores income in the bag and
        /// never adds it to the level directly.
        /// </summary>
        public readonly bool is_bag = true;
        ResourceList bag;
        Slider timing_slider;
        float workTime;
        float startWorkTime;

        bool shit_test = true;
        /// <summary>
        /// True only when the worker is active, has no target, is not scared and layer 0 is in
        /// GoBack or InHome.
        /// </summary>
        public bool isFreeState()
        {
            AnimatorStateInfo state = StateMashine.GetCurrentAnimatorStateInfo(0);
            return !isInactive && target == null && !isScary &&
                (state.shortNameHash == stateGoBack || state.shortNameHash == stateInHome);
        }
        public bool isWorkerScary()
        {
            return isScary;
        }

        public bool isInactive;
        /// <summary>
        /// Getter returns false when no star renderer was found; setter looks up the "star" child
        /// again on every assignment.
        /// </summary>
        public bool starActive {
            get { return starRenderer? starRenderer.enabled :false; }
            set { starRenderer = CommonIncludes.getChildGameObject(gameObject,"star").GetComponent<Renderer> ();starRenderer.enabled = value; }
        }
        Renderer starRenderer;
        protected Animator StateMashine;
        public AnimatorStateInfo getCurrentStateInfo()
        {
            return StateMashine.GetCurrentAnimatorStateInfo(0);
        }
        protected Collider radar_zone;
        /// <summary>
        /// Stores the bonused value as run_speed but applies the raw _new_speed at once, unless
        /// this is a wandering worker that is currently free; such a worker keeps its walking pace
        /// until its next order.
        /// </summary>
        public void setSpeed(float _new_speed)
        {
            run_speed = _new_speed + CInGameBonus.getBonusSpeed(unit_type, _new_speed);
            if (!walking_wait_state || !isFreeState())
            {
                resetSpeed(_new_speed);
            }

        }
        /// <summary>
        /// Switches the current movement speed between the stored run and walk speeds.
        /// </summary>
        public void goRun(bool b = true)
        {
            if (b)
            {
                resetSpeed(run_speed);
            }
            else
            {
                resetSpeed(walk_speed);
            }
        }
        public void setStateTrigger(int t)
        {
            StateMashine.SetTrigger(t);
        }
        /// <summary>
        /// The change is scheduled through CommonIncludes.doAfterSeconds with zero delay, so it
        /// does not take effect during this call.
        /// </summary>
        public void enableAnimator(bool b)
        {
            StartCoroutine(CommonIncludes.doAfterSeconds(0, () =>
            {
                StateMashine.enabled = b;
            }));
        }
        public void activate(bool b)
        {
            isInactive = !b;
        }
        /// <summary>
        /// Order matters: the animator is fetched first, and the speeds are bonused before the
        /// first resetSpeed and moveTo use them.
        /// </summary>
        protected void Start()
        {
            StateMashine = CommonIncludes.getChildGameObject(gameObject, "image").GetComponent<Animator>();
            base.Start();
            // The progress slider is optional and stays hidden until work starts.
            if (CommonIncludes.getChildGameObject(gameObject, "timing"))
            {
                timing_slider = CommonIncludes.getChildGameObject(gameObject, "timing").GetComponent<Slider>();
                timing_slider.gameObject.SetActive(false);
            }
            if (invisible_wait_state)
            {
                setVisible(false);
            }
            if (CommonIncludes.getChildGameObject(gameObject, "star"))
            {
                starRenderer = CommonIncludes.getChildGameObject(gameObject, "star").GetComponent<Renderer>();
            }
            // Subtracting one unit on y gives a point just below the worker, which makes it face
            // downward; the class repeats this idiom.
            nextDirection(transform.position - new Vector3(0, 1));
            run_speed = speed + CInGameBonus.getBonusSpeed(unit_type, speed);
            // walk_speed is overwritten with its bonused value, so the serialized field holds the
            // base value.
            walk_speed = walk_speed + CInGameBonus.getBonusSpeed(unit_type, walk_speed);
            // An active wanderer starts walking to a random free waypoint; any other worker stays
            // in place playing idle1 on animator layer 1.
            if (walking_wait_state && !isInactive)
            {
                resetSpeed(walk_speed);
                moveTo(CWaypoins.Instance.getRandomFreePoint());
                StateMashine.SetTrigger(ResetWorkingLayer);
            }
            else
            {
                setCurrentPosition(transform.position);
                SetWorkAnimation("idle1", 0);
            }
            radar_zone = CommonIncludes.getChildGameObject(gameObject, "radar_zone").GetComponent<Collider>();
            StartCoroutine(updateRelax());
            StartCoroutine(updateInvisible());
        }
        SoundActivator sound_activator;
        /// <summary>
        /// Caches the SoundActivator from the children on first use.
        /// </summary>
        public void playSound(AudioClip clip)
        {
            if (!sound_activator) sound_activator = GetComponentInChildren<SoundActivator>();
            sound_activator.enableSound(clip);
        }
        /// <summary>
        /// Exits at once when relax_timer_range.y &lt;= 0. Each cycle waits a random time in the
        /// range while walking, or relax_sit_timer while resting. It then toggles between stopping
        /// and walking, if the worker is free, visible and alone in its zone. Example: with range
        /// (3,6), after about 4 s the worker pauses, faces down and plays idle on layer 1; 8 s
        /// later ResetWorkingLayer and pauseMove(false) make it walk again.
        /// </summary>
        IEnumerator updateRelax()
        {
            if (relax_timer_range.y <= 0) yield break;
            while (true)
            {
                float _timer = sit_down_enabled ? relax_sit_timer : Random.Range(relax_timer_range.x, relax_timer_range.y);
                // The limit is picked once per cycle. Because resetRelaxTimer zeroes
                // current_relax_timer from outside, it can restart the count mid-wait.
                while (current_relax_timer < _timer)
                {
                    current_relax_timer += Time.deltaTime;
                    yield return new WaitForEndOfFrame();
                }
                current_relax_timer = 0;

                if (isFreeState() && isVisible() && isFreeRelaxZone())
                {
                    if (sit_down_enabled)
                    {
                        StateMashine.SetTrigger(ResetWorkingLayer);
                        pauseMove(false);
                    }
                    else
                    {
                        pauseMove();
                        StateMashine.Play("idle", 1);
                        nextDirection(transform.position-new Vector3(0, 1), true);
                    }
                    sit_down_enabled = !sit_down_enabled;
                }
                else
                {
                    // A failed check also cancels the resting phase, so the next wait uses the
                    // random range again, after a one-second back-off.
                    sit_down_enabled = false;
                    yield return new WaitForSeconds(1f);
                }
            }
        }
        protected void resetRelaxTimer()
        {
            current_relax_timer = 0;
            sit_down_enabled = false;
        }
        /// <summary>
        /// Collects workers inside the radar zone bounds and drops itself and any invisible or
        /// moving ones. The worker may rest only when none remain, and always may when it has no
        /// radar zone.
        /// </summary>
        protected virtual bool isFreeRelaxZone()
        {
            if (radar_zone == null) return true;
            var workers = CUnitController.Instance.getWorkersInZone(radar_zone.bounds, false);
            workers.RemoveAll(w=>w== this || !w.isVisible() || w.isMoving);
            return workers.Count== 0;
        }
        /// <summary>
        /// Exits at once when invisible_timer is 0. Time counts only while home_target_setted is
        /// false. Example: with invisible_timer 5, after five counted seconds, once any rest ends,
        /// a visible, free worker is sent home and the flag is set. Otherwise the coroutine waits
        /// until the worker is visible again and clears the flag.
        /// </summary>
        IEnumerator updateInvisible()
        {
            if (invisible_timer == 0) yield break;
            while (true)
            {
                current_visible_timer = 0;
                while (current_visible_timer < invisible_timer)
                {
                    if (!home_target_setted)
                    {
                        current_visible_timer += Time.deltaTime;
                    }
                    yield return new WaitForEndOfFrame();
                }
                yield return new WaitWhile(()=> sit_down_enabled);
                // A resetInvisibleTimer call during the WaitWhile sets current_visible_timer back
                // to 0, which sends this cycle to the else branch instead of sending the worker
                // home.
                if (isVisible() && isFreeState() && current_visible_timer != 0)
                {
                    if (!home_target_setted)
                    {
                        pauseMove(false);
                        goHome();
                        home_target_setted = true;
                        resetRelaxTimer();
                    }
                }
                else
                {
                    yield return new WaitWhile(() => !isVisible());
                    home_target_setted = false;
                }
            }
        }
        void resetInvisibleTimer()
        {
            current_visible_timer = 0;
            home_target_setted = false;
        }
        /// <summary>
        /// Slider value is the elapsed fraction of the work time. Example: startWorkTime 10 and
        /// workTime 4 give 0.5 at time 12.
        /// </summary>
        protected void Update()
        {
            if (timing_slider && timing_slider.IsActive())//if we are waiting for while animation is proccessing
            {
                timing_slider.value = (Time.time - startWorkTime) / workTime;
            }
            // An invisible plain worker left in RunTo or PanickGoHome with no target and no scare
            // is forced to ArivedHome.
            if(!isVisible()&&unit_type == E_PEOPLE_TYPE.E_WORKER)
            {
                if(getCurrentStateInfo().IsName("RunTo") ||
                    getCurrentStateInfo().IsName("PanickGoHome"))
                {
                    if (!isScary && target==null)
                    {
                        StateMashine.SetTrigger(trigerArivedHome);
                        print("shit happens");
                    }
                }
            }
            base.Update();
        }
        /// <summary>
        /// StopAllCoroutines also ends updateRelax, updateInvisible and any scary timer, so the
        /// idle behaviour does not resume afterwards. The target is released before Win plays.
        /// </summary>
        public void setDanceState()
        {
            resetRelaxTimer();
            resetInvisibleTimer();
            StopAllCoroutines();
            CUnitController.Instance.removeWorkerTarget(target, this);
            pauseMove(true);
            nextDirection(transform.position - new Vector3(0, 1),false);
            StateMashine.SetTrigger(ResetWorkingLayer);
            StateMashine.SetTrigger(trigerWin);
        }
        /// <summary>
        /// GoToWork fires only when the worker carries no bag. Clearing home_target_setted keeps an
        /// earlier order to hide at home from applying when it next reaches home.
        /// </summary>
        public virtual void addTarget(CUniversalObject _target, Vector3 _offset)
        {
            if (bag == null)
            {
                StateMashine.SetTrigger(trigerGoToWork);
            }
            target = _target;
            moveTo(target.getPlacePos(), target.offset_prev_place_pos || always_prev_pos_offset ? new Vector3(float.NaN, float.NaN, float.NaN) : _offset);
            resetSpeed(run_speed);
            setVisible(true);
            home_target_setted = false;
            StateMashine.SetTrigger(ResetWorkingLayer);
            playSound(LevelSounds.Instance.go_to_work);
        }
        public CUniversalObject getTarget()
        {
            return target;
        }
        public CUniversalObject getLastTarget()
        {
            return last_target;
        }
        /// <summary>
        /// Ignores a null target or one that is not the current one; otherwise it hides the slider,
        /// fires ResetTask and walks home.
        /// </summary>
        public void removeTarget(CUniversalObject _target)
        {
            if (target != _target||_target== null) return;
            if(timing_slider)
            {
                timing_slider.gameObject.SetActive(false);
            }
            StateMashine.SetTrigger(trigerResetTask);
            target = null;
            goHome();
            resetSpeed(walk_speed);
        }
        /// <summary>
        /// GetResoursesFromTarget runs on every call because it is the left operand. Whether it
        /// fills the bag now or the bag was already full, the worker runs home with
        /// FinishWorkWithBag; otherwise it walks home with FinishWork. last_target is recorded
        /// before target is cleared.
        /// </summary>
        public virtual void StopWorking(CUniversalObject obj)
        {
            if (obj != target) return;//we are working assotiated with another object
            if(timing_slider != null)
            { 
                timing_slider.gameObject.SetActive(false);
            }
            if(GetResoursesFromTarget() || bag != null)
            {
                resetSpeed(run_speed);
                StateMashine.SetTrigger(trigerFinishWorkWithBag);
            }
            else
            {
                resetSpeed(walk_speed);
                StateMashine.SetTrigger(trigerFinishWork);
                StateMashine.SetTrigger(ResetWorkingLayer);
            }
            goHome();
            last_target = target;
            target = null;
            resetRelaxTimer();
            resetInvisibleTimer();
        }

        protected bool isScary = false;
        public bool soft_contusion = false;
        Coroutine scary_coroutine;
        bool scary_timer_enabled = false;
        /// <summary>
        /// Returns false when tryToScare reports protection, unless ignore_all_protect is set.
        /// tryToScare's side effects, such as a fighting worker engaging the enemy, happen either
        /// way. to_pos and panic_time go on to moveBackPanic.
        /// </summary>
        public virtual bool ScareMe(CEnemy _enemy = null, int to_pos =-1,float panic_time =-1,bool ignore_all_protect = false)
        {
            if (tryToScare(_enemy) && !ignore_all_protect) return false;
            isScary = true;
            StateMashine.SetTrigger(ResetWorkingLayer);
            CUnitController.Instance.removeWorkerTarget(target, this);
            moveBackPanic(to_pos, panic_time);
            resetRelaxTimer();
            resetInvisibleTimer();
            return true;
        }
        /// <summary>
        /// Same protection check as ScareMe, but the worker freezes in PauseWait instead of
        /// fleeing; isScary stays set until something such as liberateMe clears it.
        /// </summary>
        public virtual bool takeCaptiveMe(CEnemy _enemy = null)
        {
            if (tryToScare(_enemy)) return false;
            isScary = true;
            CUnitController.Instance.removeWorkerTarget(target, this);
            StateMashine.SetTrigger(ResetWorkingLayer);
            StateMashine.SetTrigger(PauseWait);
            pauseMove();
            resetRelaxTimer();
            resetInvisibleTimer();
            return true;
        }
        /// <summary>
        /// Skips the protection check entirely: the worker faces down, freezes in PauseWait and
        /// optionally shows the contusion effect.
        /// </summary>
        public void confuseMe(bool show_effect = true)
        { 
            isScary = true;
            nextDirection(transform.position - new Vector3(0, 1));
            CUnitController.Instance.removeWorkerTarget(target, this);
            StateMashine.SetTrigger(ResetWorkingLayer);
            StateMashine.SetTrigger(PauseWait);
            pauseMove();
            if (show_effect) setEffectByName("contusion");
            resetRelaxTimer();
            resetInvisibleTimer();
        }
        /// <summary>
        /// With panic_time &gt; 0 the worker flees for that long. Otherwise a zero-length scary
        /// timer clears the scare on its next resume, unless a timer is already running.
        /// </summary>
        public void liberateMe(float panic_time = 0)
        {
            setEffectByName("contusion", false);
            setVisible(true);
            if (panic_time > 0)
            {
                moveBackPanic(0, panic_time);
            }
            else
            {
                scary_coroutine = StartCoroutine(startScaryTimer(0));
            }
            resetRelaxTimer();
            resetInvisibleTimer();

        }
        /// <summary>
        /// Returns true when the worker is protected or already affected. Checks run in order:
        /// already scared or paused, armed (engages the enemy), untouchable, shielded, hero type,
        /// or working at a target named "bonfire".
        /// </summary>
        public bool tryToScare(CEnemy _enemy = null)
        {
            if (isScary||getCurrentStateInfo().IsName("PauseWait")) return true;
            if (gameObject.GetComponent<FightingWeapon>())
            {
                gameObject.GetComponent<FightingWeapon>().contactWithEnemy(_enemy);
                return true;
            }
            if (gameObject.GetComponent<WorkerUntouch>() && gameObject.GetComponent<WorkerUntouch>().untouch_enabled)
            {
                return true;
            }
            if (gameObject.GetComponent<WorkerShield>() && gameObject.GetComponent<WorkerShield>().shield_enabled)
            {
                return true;
            }
            if (CHero.isHeroType(unit_type)) return true;//hero has active protection
            if (getCurrentStateInfo().IsName("Work") && target != null && target.Name == "bonfire") //don't scary
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Returns to the current target's place if there is one; otherwise drops the task and
        /// walks home.
        /// </summary>
        public virtual void FreeMe()
        {

            if (target)
            {
                moveTo(target.getPlacePos());
            }
            else
            {
                resetSpeed(walk_speed);
                StateMashine.SetTrigger(trigerResetTask);
                goHome();
            }
            resetRelaxTimer();
            resetInvisibleTimer();
        }
        /// <summary>
        /// A non-negative to_pos picks that waypoint as the escape point; otherwise a random free
        /// one is used.
        /// </summary>
        protected void moveBackPanic(int to_pos = -1, float panic_time = -1)
        {
            StateMashine.SetTrigger(trigerEnemyFree);
            setEffectByName("scary_particle",true);
            if (to_pos >= 0)
            {
                moveTo(to_pos);

            }
            else
            {
                moveTo(CWaypoins.Instance.getRandomFreePoint());
            }
            resetSpeed(run_speed);
            scary_coroutine = StartCoroutine(startScaryTimer(panic_time));
            playSound(LevelSounds.Instance.scary_worker);
        }
        /// <summary>
        /// The enabled flag ignores a second call while a timer runs, and that call's _time is
        /// lost. A negative _time means a random 1–2 s. The scare is cleared only if isScary is
        /// still true when the wait ends.
        /// </summary>
        IEnumerator startScaryTimer(float _time = -1)
        {
            if (scary_timer_enabled) yield break;
            scary_timer_enabled = true;
            var scary_time = Random.Range(1f, 2f);
            yield return new WaitForSeconds(_time < 0 ? scary_time : _time);
            scary_timer_enabled = false;
            if(isScary)
                stopScaryTimer();
            scary_coroutine = null;
        }
        /// <summary>
        /// Clears isScary but does nothing more while a road problem is pending. A worker with a
        /// bag runs home to deliver it; one without a bag goes back to wandering.
        /// </summary>
        private void stopScaryTimer()
        {
            isScary = false;
            if (hasProblemOnRoad()) return;

            if (bag != null)
            {
                StateMashine.SetTrigger(trigerFinishWorkWithBag);
                goHome();
                resetSpeed(run_speed);
            }
            else
            {
                goToWalk();
            }
        }




        /// <summary>
        /// Keeps the star marker's visibility in step with the worker's.
        /// </summary>
        public override void setVisible(bool b)
        {
            base.setVisible(b);
            if (starRenderer)
            {
                starRenderer.enabled = b;
            }
        }
        /// <summary>
        /// Returns false when there is no target, the stage pays out immediately, or its resources
        /// are null or empty; empty lists are first passed to AddHidenResources. Otherwise the
        /// income bonus is applied and the result becomes the bag.
        /// </summary>
        bool GetResoursesFromTarget()
        {
            if (!target) return false;
            if (target.config.getCurrentStage().Incom.immediately) return false;
            ResourceList res = target.config.getCurrentStage().Incom.Resources;
            if (res != null && res.isEmpy()) CLevelController.Instance.AddHidenResources(res);
            if (res == null || res.isEmpy()) return false;
            res = CLevelController.Instance.UseAllIncomeResourcesBonus(res);
            if(!is_bag) CLevelController.Instance.AddResource(res);
            else bag = res;
            return is_bag;
        }
        /// <summary>
        /// Plays the clip on animator layer 1 and records the start time and duration for the
        /// progress slider. With a positive duration this is deferred through a zero-delay
        /// doAfterSeconds, so the start time is taken when that callback runs.
        /// </summary>
        public void SetWorkAnimation(string animationName,float animationTime = 0)
        {
            if(animationTime > 0)
            {
                StartCoroutine(CommonIncludes.doAfterSeconds(0, () =>
                {
                    StateMashine.Play(animationName, 1);
                    startWorkTime = Time.time;
                    workTime = animationTime;
                }));
            }
            else
            {
                StateMashine.Play(animationName, 1);
                startWorkTime = Time.time;
                workTime = animationTime;
            }
        }
        /// <summary>
        /// Handles three cases on reaching a destination. With a target, it faces the target,
        /// starts work and fires Arived. At home and not scared, it sets visibility from
        /// invisible_wait_state, deposits the bag and plays ArivedHome if needed; if
        /// updateInvisible sent it home, it hides and stops there. A wanderer then either ends its
        /// scare or picks a new waypoint.
        /// </summary>
        protected override void Arrived()
        {
            if (target)
            {
                nextDirection(target.transform.position);
                target.startWorking(this);
                StateMashine.SetTrigger(trigerArived);
                return;
            }
            else if (isInHome() && !isScary)
            {
                setVisible(!invisible_wait_state);
                if (bag != null)       {
                    CLevelController.Instance.AddResource(bag);
                }
                bag = null;

                nextDirection(transform.position-new Vector3(0,1),false);
                if (!getCurrentStateInfo().IsName("InHome"))
                {
                    // shit_test is initialised true and not reassigned in this class, so stale
                    // GoToWork and Arived triggers are always cleared before ArivedHome fires.
                    if (shit_test)
                    {
                        StateMashine.ResetTrigger(trigerGoToWork);
                        StateMashine.ResetTrigger(trigerArived);
                    }
                    StateMashine.SetTrigger(trigerArivedHome);
                }
                if (home_target_setted)
                {
                    setVisible(false);
                    playSound(LevelSounds.Instance.castle_door);
                    pauseMove();
                    return;
                }
            }
            if (walking_wait_state)
            {
                resetSpeed(walk_speed);
                
                // A scared wanderer that reaches a waypoint delivers any bag, ends its scare and
                // then hides and pauses in place.
                if (isScary)
                {
                    if (bag != null)
                    {
                        CLevelController.Instance.AddResource(bag);

                        if (shit_test)
                        {
                            StateMashine.ResetTrigger(trigerGoToWork);
                            StateMashine.ResetTrigger(trigerArived);
                        }
                        StateMashine.SetTrigger(trigerArivedHome);
                        bag = null;
                    }

                    stopScaryTimer();

                    home_target_setted = true;
                    setVisible(false);
                    pauseMove();
                }
                else
                {

                    moveTo(CWaypoins.Instance.getRandomFreePoint());
                }
            }
            
            resetRelaxTimer();
            resetInvisibleTimer();
        }
        /// <summary>
        /// Moves the animator back to the walking state through ArivedHome, or through
        /// ResetWorkingLayer when already InHome, then walks to a random free waypoint.
        /// </summary>
        public void goToWalk()
        {
            if (!getCurrentStateInfo().IsName("InHome"))
            {
                if (shit_test)
                {
                    StateMashine.ResetTrigger(trigerGoToWork);
                    StateMashine.ResetTrigger(trigerArived);
                }
                StateMashine.SetTrigger(trigerArivedHome);
            }
            else
            {
                StateMashine.SetTrigger(ResetWorkingLayer);
            }
            resetSpeed(walk_speed);
            moveTo(CWaypoins.Instance.getRandomFreePoint());
        }
        /// <summary>
        /// Places the shared teleport effects at both ends at z = -10 and plays "blast" on each. It
        /// then moves the worker and clears the road problem. When need_reset_road is set, it
        /// restarts its route from waypoint to_tp_pos and heads home.
        /// </summary>
        public void teleportMe(int to_tp_pos = 1,bool need_reset_road = true)
        {
            Vector3 to_offset = CWaypoins.Instance.getPoint(to_tp_pos).position;
            Vector3 from_offset = transform.position;
            from_offset.z = -10;
            Vector3 to_effect_offset = to_offset;
            to_effect_offset.z = -10;
            CUnitController.Instance.from_teleport.transform.position = from_offset;
            CUnitController.Instance.to_teleport.transform.position =to_effect_offset;
            CUnitController.Instance.from_teleport.GetComponent<Animator>().Play("blast");
            CUnitController.Instance.to_teleport.GetComponent<Animator>().Play("blast");
            setCurrentPosition(to_offset);
            base.problemIsSolved();
            if (need_reset_road)
            {
                resetRoad();
                lastRoadPoint = to_tp_pos;
                goHome();
            }
        }
        /// <summary>
        /// Releases the target and stops any fight, then checks whether the dangerous home path
        /// runs through the blocked place as its second point. If it does, heroes, wives and dogs
        /// teleport and call OnMouseUp on their former target, while other workers wait in
        /// PauseWait at a blocker slot and show idle1 after 0.1 s. If it does not, the problem is
        /// treated as solved and the worker goes home.
        /// </summary>
        protected override void problemOnRoad(CUniversalObject problem)
        {
            var current_obj = target;
            CUnitController.Instance.removeWorkerTarget(target,false);
            if (gameObject.GetComponent<FightingWeapon>())
            { gameObject.GetComponent<FightingWeapon>().stopFight("StopFight"); }
            var home_road = CWaypoins.Instance.getPath(lastRoadPoint, home_point);
            if (CWaypoins.Instance.isRoadDangerIndex(home_road) >= 0 &&
                home_road[1] == problem.place_pos)
            {
                if (unit_type == E_PEOPLE_TYPE.E_HERO || unit_type == E_PEOPLE_TYPE.E_WIFE || unit_type == E_PEOPLE_TYPE.E_DOG)
                {
                    teleportMe();
                    if (current_obj != null)
                    {
                        current_obj.OnMouseUp();
                    }
                }
                else
                {
                    resetSpeed(walk_speed);
                    StateMashine.SetTrigger(PauseWait);
                    if (problem.GetComponent<RoadBlockerPositions>())
                    {
                        setCurrentPosition(problem.GetComponent<RoadBlockerPositions>().getNextPosition());
                    }
                    StartCoroutine(CommonIncludes.doAfterSeconds(.1f, () =>
                    {

                        SetWorkAnimation("idle1", 0);

                    }));

                    nextDirection(transform.position - new Vector3(0, 1));


                    base.problemOnRoad(problem);
                }
                return;
            }
            else
            {
                base.problemIsSolved();
                goHome();
            }
            
        }
        /// <summary>
        /// Only a worker paused in PauseWait is released: without a bag it goes to ArivedHome, and
        /// with a bag it runs home to deliver it.
        /// </summary>
        protected override void problemIsSolved()
        {
            if (getCurrentStateInfo().IsName("PauseWait"))
            {
                if (bag == null)
                {
                    if (shit_test)
                    {
                        StateMashine.ResetTrigger(trigerGoToWork);
                        StateMashine.ResetTrigger(trigerArived);
                    }
                    StateMashine.SetTrigger(trigerArivedHome);
                }
                else
                {
                    StateMashine.SetTrigger(trigerFinishWorkWithBag);
                    goRun(true);
                    goHome();
                }
            }

            base.problemIsSolved();
        }
        public bool bagContainsKey(Sprite key)
        {
            return bag == null ? false : bag.ContainsKey(key);
        }
        public void resetBag()
        {
            bag = null;
        }
        /// <summary>
        /// Expects a non-null bag; a key missing from the bag gives 0 through TryGetValue.
        /// </summary>
        public int getBagProductCount(Sprite key)
        {
            int ret = 0;
            bag.TryGetValue(key, out ret);
            return ret;
        }
        /// <summary>
        /// The sound plays right away through a zero-delay callback, the mercenary clip for
        /// mercenaries, while registration with CUnitController waits timer seconds.
        /// </summary>
        public virtual void addWorkerAfterTimer(float timer)
        {
            StartCoroutine(CommonIncludes.doAfterSeconds(0, () =>
            {
                playSound(unit_type== E_PEOPLE_TYPE.E_MERCENARY ? LevelSounds.Instance.add_mercenary : LevelSounds.Instance.add_worker);
            }));
            StartCoroutine(CommonIncludes.doAfterSeconds(timer, () =>
            {

                CUnitController.Instance.AddWorker(this);
                resetRelaxTimer();
            }));
        }
    }
}
