/*
 * A single tutorial step. It waits until its start conditions hold: enough resources, elapsed time
 * and, optionally, an object's stage. It then shows its text through
 * CLevelController.showTutorial, with arrows if hints are enabled. After that it waits for its end
 * conditions, deactivates itself and enables next. The timer resets when showing starts, so
 * end_time counts from that moment, and it does not advance while the game is paused.
 */
using UnityEngine;

using UnityEngine.UI;

namespace game
{
	public class TutorialEntry : MonoBehaviour {
		[Header("Text")]
		public string text;

		[Header("Need to start")]
		public ResourceList start_resource;

		public float start_time=0;
		public string start_object_stage_name = string.Empty;

		public CUniversalObject start_object=null;
		
		[Header("Need to end")]
		public ResourceList end_resource;
		public float end_time=0;
		public string end_object_stage_name = string.Empty;
		public CUniversalObject end_object=null;
		

		[Header("Dynamic arrow")]
		public GameObject dynamic_arrow_target = null;
		[Header("Next entry")]
		public TutorialEntry next=null;

		float timer;
		bool started_show;
		public bool right_panel = true;
		Vector3 panel_position;

		bool stop_show;

		// Use this for initialization
		void Start ()
		{
			GameObject panel = CommonIncludes.getChildGameObject (gameObject, "panel");
			if (panel != null) {
				// The panel sprite is only a marker; its position is where the tutorial text is
				// shown.
				panel.GetComponent<SpriteRenderer> ().enabled = false;
				panel_position = panel.transform.position;
			} else {
				panel_position = transform.position;
			}
			showArrows (false);

			if (dynamic_arrow_target) {
				transform.position = dynamic_arrow_target.transform.position;

			}


		}

		/// <summary>
		/// Re-arms the step so its start conditions are checked again from a zero timer.
		/// </summary>
		public void enableEntry ()
		{
			gameObject.SetActive (true);
			timer = 0;
			started_show = false;
		}

		bool isReadyToStart ()
		{
			if (!CLevelController.Instance.EnoughResources (start_resource)) {
				return false;
			}
			if (timer < start_time) {
				return false;
			}

			// While the object has a current stage, the step starts only on the named stage; an
			// empty name never starts.
			if (start_object && start_object.config.getCurrentStage() != null) {
				if (start_object_stage_name == string.Empty) {
					return false;
				}

				if (start_object.config.getCurrentStage ().StageName != start_object_stage_name) {
					return false;
				}
				

			}
			return true;
			
		}

		/// <summary>
		/// stop_show overrides everything. With end_object: a matching stage, or no current stage,
		/// completes at once, and any other stage waits for end_time. Without end_object, only
		/// end_time counts.
		/// </summary>
		bool isComplete ()
		{
			if (stop_show) {
				return true;
			}
			if (!CLevelController.Instance.EnoughResources (end_resource)) {
				return false;
			}

			if (end_object) {
				if (end_object.config.getCurrentStage () != null) {
					if (end_object_stage_name == string.Empty) {
						return (timer >= end_time);
					}
					if (end_object.config.getCurrentStage ().StageName != end_object_stage_name) {
						return (timer >= end_time);
					}
				}
				return true;
			} else {
				if (timer < end_time) {
					return false;
				}
			}
			return true;
		}

		// Update is called once per frame
		void Update ()
		{
			if (CLevelController.Instance.game_pause) {
				return;
			}
			if (dynamic_arrow_target) {
				transform.position = dynamic_arrow_target.transform.position;

			}

			timer += Time.deltaTime;
			if (started_show) {
				if (isComplete ()) {
					gameObject.SetActive (false);
					CLevelController.Instance.showTutorial (string.Empty, new Vector3 (0, 0, 0), null);
					if (next) {
						next.enableEntry ();
					}

				}
				return;
			} else {
				if (isReadyToStart ()) {
					timer = 0;
					started_show = true;

					// A step that is already complete at start gets stop_show and finishes on the
					// next frame without being shown.
					if (isComplete ()) {
						setComplete ();
						return;
					}
					// With hints off, the step still runs and hands off to next, but it is not
					// displayed.
					if (CProfileManager.getProperty ("isShowHint") != 0) {
						showArrows (true);
						CLevelController.Instance.showTutorial (text,panel_position,setInvisible);
					}
					
				}
			}


		}

		/// <summary>
		/// Has no effect before the step has started showing.
		/// </summary>
		public void setComplete() {
			if (started_show) {
				
				stop_show = true;
			}
		}

		void showArrows (bool b)
		{
			
			SpriteRenderer[] arrows = transform.GetComponentsInChildren<SpriteRenderer> (true);
			foreach (SpriteRenderer arrow in arrows) {
				arrow.gameObject.SetActive(b);
			}
		}

		/// <summary>
		/// Callback given to showTutorial: it blocks object clicks and hides the arrows and text,
		/// while the step keeps waiting for completion.
		/// </summary>
		public void setInvisible() {
			CLevelController.Instance.block_object_click = true;
			showArrows(false);
			
			CLevelController.Instance.showTutorial(string.Empty, new Vector3(0, 0, 0), null);
		}

	}

}
