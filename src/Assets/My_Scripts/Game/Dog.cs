/*
 * Worker dog with a click menu driven by DOG_COMMAND. Clicking a free dog whose weapon is inactive
 * sets SIT_DOWN and shows canvas_marker with free and protect buttons. Pressing protect arms
 * protect_click, and the next left release elsewhere calls addProtectTarget. That either guards in
 * place when an enemy is already targeted, or runs to the waypoint nearest the mouse in
 * MOVE_TO_PROTECT with the weapon off. Arrived and problemOnRoad then settle on PROTECT or
 * CONTINUE. executeDogCommand is where most switches happen, toggling menu buttons, cursor, relax
 * timers and movement pause.
 */
using UnityEngine;

namespace game
{
    public class Dog : CWorker
    {
        public GameObject canvas_marker;

        /// <summary>
        /// NONE is -1, so the remaining commands number from 0.
        /// </summary>
        public enum DOG_COMMAND { NONE = -1, SIT_DOWN, MOVE_TO_PROTECT, PROTECT, CONTINUE };
        public DOG_COMMAND current_command = DOG_COMMAND.NONE;

        FightingWeapon weapon;
        /// <summary>
        /// Holds the starting relax_sit_timer so executeDogCommand can restore it after setting the
        /// timer to infinity.
        /// </summary>
        float default_sit_timer;
        bool cursor_over_dog;

        GameObject protect_button;
        bool protect_click;
        bool cursor_over_protect;

        GameObject prot_button;
        GameObject free_button;

        void Start()
        {
            if (canvas_marker)
            {
                // The field is replaced by its own instance, so every later use of canvas_marker
                // refers to the clone.
                canvas_marker = Instantiate(canvas_marker);
                canvas_marker.SetActive(false);

                free_button = CommonIncludes.getChildGameObject(canvas_marker, "free_button");
                free_button.GetComponent<SimpleButton>().up_events.AddListener(delegate
                {
                    executeDogCommand(DOG_COMMAND.CONTINUE);
                });

                prot_button = CommonIncludes.getChildGameObject(canvas_marker, "protect_button");
                // Protect reacts on press-down by arming protect_click and changing the cursor;
                // the protect point is chosen on a later release in Update.
                prot_button.GetComponent<SimpleButton>().down_events.AddListener(delegate
                {
                    protect_click = true;
                    GameController.setCursor(CURSOR_TYPE.HIT_CURSOR);
                });
                prot_button.GetComponent<SimpleButton>().enter_events.AddListener(delegate
                {
                    cursor_over_protect = true;
                });
                prot_button.GetComponent<SimpleButton>().exit_events.AddListener(delegate
                {
                    cursor_over_protect = false;
                });
                
                // The menu canvas is given the camera found by the name "Main Camera".
                canvas_marker.GetComponentInChildren<Canvas>(true).worldCamera = GameObject.Find("Main Camera").GetComponent<Camera>();
            }

            weapon = GetComponent<FightingWeapon>();
            default_sit_timer = relax_sit_timer;

            base.Start();
        }

        void Update()
        {
            base.Update();
            if (canvas_marker)
            {
                // The menu follows the dog on x and y at a fixed z of -7.5.
                canvas_marker.transform.position = new Vector3(transform.position.x, transform.position.y, -7.5f);
            }

            // Clicks are handled only while the menu state is SIT_DOWN or PROTECT.
            if ((current_command == DOG_COMMAND.SIT_DOWN || current_command == DOG_COMMAND.PROTECT)) // the dog is free in the room
            {
                // A left release away from both the dog and the protect button either places the
                // protect point, if protect was armed, or closes the menu through NONE.
                if (Input.GetMouseButtonUp(0) && !cursor_over_dog && !cursor_over_protect)
                {
                    if (protect_click == true)
                    {
                        addProtectTarget();
                    }
                    else
                    {
                        executeDogCommand(DOG_COMMAND.NONE);
                    }
                }
                else if (weapon.target_enemy != null) // the enemy somewhere down there
                {
                    // Once the weapon has a target, the menu closes and the click flags clear.
                    protect_click = false;
                    cursor_over_protect = false;
                    cursor_over_dog = false;

                    canvas_marker.SetActive(false);
                    if (current_command == DOG_COMMAND.NONE)
                    {
                        executeDogCommand(DOG_COMMAND.NONE);
                    }
                    else
                    {
                        // Sets NONE directly instead of calling executeDogCommand, so the relax
                        // timers and button visibility are left as they were.
                        current_command = DOG_COMMAND.NONE;
                        GameController.setCursor(CURSOR_TYPE.GAME_CURSOR);
                    }
                }
                else if (Input.GetMouseButtonUp(1))
                {
                    // A right click closes the menu.
                    executeDogCommand(DOG_COMMAND.NONE);
                }
            }
        }

        public override void addTarget(CUniversalObject _target, Vector3 _offset)
        {
            // Resetting to CONTINUE before the base call means a new work target always starts
            // from free mode.
            executeDogCommand(DOG_COMMAND.CONTINUE); // reset dog state to free mode
            base.addTarget(_target, _offset);
        }

        public override void StopWorking(CUniversalObject obj)
        {
            base.StopWorking(obj);

            // A non-negative result from isRoadDanger makes the dog teleport back instead of
            // walking.
            if (CWaypoins.Instance.isRoadDanger(LastRoadPoint, CUnitController.Instance.place_pos) >= 0)
            {
                teleportMe(1, true);
            }
        }

        public override void addWorkerAfterTimer(float timer)
        {
            StartCoroutine(CommonIncludes.doAfterSeconds(timer, delegate
            {
                playSound(LevelSounds.Instance.cat);
                CUnitController.Instance.AddWorker(this);
                current_relax_timer = float.PositiveInfinity;
                setHomePoint(transform.position);
            }));
        }

        void executeDogCommand(DOG_COMMAND new_command)
        {
            // Repeating the current command changes nothing, so repeated NONE calls are cheap.
            if (new_command == current_command)
            {
                return;
            }

            // Set on every real command change, before any branch can return.
            CLevelController.Instance.block_object_click = true;

            switch (new_command)
            {
                case DOG_COMMAND.SIT_DOWN:
                case DOG_COMMAND.PROTECT:
                    // The menu is shown for SIT_DOWN and hidden for PROTECT.
                    canvas_marker.SetActive(new_command == DOG_COMMAND.SIT_DOWN);
                    if (sit_down_enabled)
                    {
                        current_relax_timer = float.NegativeInfinity;
                    }
                    else
                    {
                        current_relax_timer = float.PositiveInfinity;
                        relax_sit_timer = float.PositiveInfinity;
                    }
                    break;
                case DOG_COMMAND.MOVE_TO_PROTECT:
                case DOG_COMMAND.CONTINUE:
                case DOG_COMMAND.NONE:
                    canvas_marker.SetActive(false);
                    GameController.setCursor(CURSOR_TYPE.GAME_CURSOR);

                    // Leaving PROTECT with NONE only hides the menu and resets the cursor. It
                    // returns before the assignment below, so current_command stays PROTECT.
                    if (current_command == DOG_COMMAND.PROTECT && new_command == DOG_COMMAND.NONE)
                    {
                        return;
                    }

                    protect_click = false;
                    resetRelaxTimer();
                    
                    pauseMove(false);

                    relax_sit_timer = default_sit_timer;

                    // At home, any command except MOVE_TO_PROTECT makes the dog sit idle, turns
                    // the command into NONE and restores the protect button.
                    if (isInHome() == true)
                    {
                        if(new_command != DOG_COMMAND.MOVE_TO_PROTECT) { 
                            current_relax_timer = float.NegativeInfinity;
                            relax_sit_timer = float.PositiveInfinity;
                            sit_down_enabled = true;
                            pauseMove(true);
                            StateMashine.Play("idle", 1);
                            // Faces the dog downward by aiming at a point one unit below itself.
                            nextDirection(transform.position - new Vector3(0, 1), true);

                            new_command = DOG_COMMAND.NONE;
                            free_button.SetActive(false);
                            prot_button.SetActive(true);
                        }
                    }
                    else
                    {
                        // Away from home, CONTINUE also collapses to NONE. MOVE_TO_PROTECT is kept
                        // so that Arrived can recognise the protect trip.
                        if (new_command != DOG_COMMAND.MOVE_TO_PROTECT)
                        {
                            new_command = DOG_COMMAND.NONE;
                            free_button.SetActive(false);
                            prot_button.SetActive(true);
                        }
                        StateMashine.SetTrigger(ResetWorkingLayer);
                    }
                    break;
            }
            // Stores the command after any rewrite above.
            current_command = new_command;
        }

        void addProtectTarget()
        {
            free_button.SetActive(true);
            prot_button.SetActive(false);

            // With an enemy already targeted, the dog switches to PROTECT in place and skips
            // executeDogCommand.
            if (weapon.target_enemy != null)
            {
                current_command = DOG_COMMAND.PROTECT;
                canvas_marker.SetActive(false);
            }
            else
            {
                // The mouse position is converted with the main camera and snapped to the nearest
                // waypoint.
                Vector3 point = new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0);
                Vector3 wp = Camera.main.ScreenToWorldPoint(point);

                int pos = CWaypoins.Instance.getNearPoint(wp, true);
                // The command switch comes before moveTo because it unpauses movement and resets
                // the relax timers.
                executeDogCommand(DOG_COMMAND.MOVE_TO_PROTECT);
                moveTo(pos);
                goRun(true);
                StateMashine.SetTrigger(ResetWorkingLayer);
                StateMashine.SetTrigger(trigerGoToWork);
                // The weapon is off during the run and comes back on in Arrived or problemOnRoad.
                weapon.enabled = false;
            }
        }

        protected override void Arrived()
        {
            // At the end of a protect run the dog settles facing down with its weapon back on,
            // then becomes CONTINUE if at home and PROTECT otherwise.
            if (current_command == DOG_COMMAND.MOVE_TO_PROTECT)
            {
                goHome();
                goRun(false);
                pauseMove(true);
                StateMashine.Play("idle", 1);
                StateMashine.SetTrigger(trigerArivedHome);
                nextDirection(transform.position - new Vector3(0, 1), true);
                weapon.enabled = true;

                if (isInHome())
                {
                    executeDogCommand(DOG_COMMAND.CONTINUE);
                }
                else
                {
                    executeDogCommand(DOG_COMMAND.PROTECT);
                }
            }
            else
            {
                if (target)
                {
                    nextDirection(target.transform.position, true);
                    target.startWorking(this);
                    StateMashine.SetTrigger(trigerArived);
                }
                else if (isInHome())
                {
                    pauseMove(true);
                    StartCoroutine(CommonIncludes.doAfterSeconds(0.1f, delegate
                    {
                        StateMashine.Play("idle", 1);
                    }));
                    nextDirection(transform.position - new Vector3(0, 1), true);
                    current_relax_timer = float.PositiveInfinity;
                    relax_sit_timer = float.PositiveInfinity;
                }
            }
        }

        protected override void problemOnRoad(CUniversalObject problem)
        {
            // When the weapon has a target, the road problem is marked solved and the dog
            // teleports and follows the enemy.
            if (weapon.target_enemy)
            {
                problemIsSolved();
                teleportMe(1, true);
                FollowTo(weapon.target_enemy);
            }
            else
            {
                // A blocked protect run is abandoned: the dog switches to CONTINUE, heads home
                // with the weapon re-enabled, and then the base handling runs.
                if(current_command == DOG_COMMAND.MOVE_TO_PROTECT)
                {
                    StateMashine.SetTrigger(trigerArivedHome);
                    executeDogCommand(DOG_COMMAND.CONTINUE);
                    goHome();
                    goRun(false);

                    current_relax_timer = float.NegativeInfinity;
                    relax_sit_timer = float.PositiveInfinity;
                    weapon.enabled = true;
                }
                base.problemOnRoad(problem);
            }
        }

        void OnMouseDown()
        {
            // Only a free dog with an inactive weapon and a menu responds. NONE opens the SIT_DOWN
            // menu, while PROTECT just shows the menu again without changing the command.
            if (isFreeState() && !weapon.active && canvas_marker) {
                playSound(LevelSounds.Instance.cat);

                if (current_command == DOG_COMMAND.NONE) {
                    resetRelaxTimer();
                    executeDogCommand(DOG_COMMAND.SIT_DOWN);
                } 
                else if(current_command == DOG_COMMAND.PROTECT)
                {
                    canvas_marker.SetActive(true);
                }
            }
        }

        void OnMouseUp()
        {
            // Every mouse release on the dog sets block_object_click.
            CLevelController.Instance.block_object_click = true;
        }

        void OnMouseEnter()
        {
            cursor_over_dog = true;
        }

        void OnMouseExit()
        {
            cursor_over_dog = false;
        }

        /// <summary>
        /// Returning true lets the dog relax anywhere.
        /// </summary>
        protected override bool isFreeRelaxZone()
        {
            return true;
        }

        public override void FreeMe()
        {
            // In PROTECT the dog stays at its guard spot, idle and facing down; at home it only
            // plays idle; elsewhere the base behaviour runs.
            if (current_command == DOG_COMMAND.PROTECT)
            {
                goHome();
                goRun(false);
                pauseMove(true);
                StateMashine.Play("idle", 1);
                nextDirection(transform.position - new Vector3(0, 1), true);
            }
            else if (isInHome())
            {
                StateMashine.Play("idle", 1);
            }
            else
            {
                base.FreeMe();
            }
        }
   }
}
