/*
 * Runs one bat's cycle: after start_pause_timer it descends from start_bat_position to
 * end_bat_position over max_fly_timer, grabs the bag and climbs back, finishing the task if it
 * arrives still carrying it. searchCollision handles each shot: a hit on the carried bag drops it
 * for 500 points, and a hit on a silver or bronze collider kills the bat for 300 or 150 and
 * schedules a new descent after pause_timer. These paths share move_coroutine, is_untouchable and
 * whether fly_bag is active. config must be called before any points reach a controller.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace game {
	public class Bat : MonoBehaviour {

		public static readonly int die = Animator.StringToHash("die");
		public static readonly int grab = Animator.StringToHash("grab");
		public static readonly int floatSpeed = Animator.StringToHash("speed");

		public GameObject body;
		public GameObject ground_bag;
		public GameObject fly_bag;
		public GameObject shadow;
		public RectTransform start_bat_position;
		public RectTransform end_bat_position;
		public Collider2D gold_collider;
		public List<Collider2D> silver_collider;
		public List<Collider2D> bronze_collider;
		public Collider2D bag_collider;

		public int down_bag_count;
		public int down_bat_count;
		public float max_fly_timer = 9.0f;
		public float start_pause_timer = 2.0f;
		public float pause_timer = 5.0f;
		public float bagfall_timer = 0.7f;
		public float death_timer = 2.0f;

		private Animator body_animator;
		private BAT_MOVE_TYPE move_type;
		private Vector2 ground_bag_pos;
		private bool task_complete;
		private Coroutine move_coroutine;
		private Coroutine bagfall_coroutine;
		private Coroutine death_coroutine;
		private BatShootingController controller;
		private bool is_untouchable = true;
		private AudioSource audioSource;
		public UnityEngine.UI.Image web;
		// Use this for initialization
		void Start () {
			web.fillAmount = 0;
			body_animator = body.GetComponent<Animator>();
			ground_bag_pos = ground_bag.GetComponent<RectTransform>().anchoredPosition;
			StartCoroutine(CommonIncludes.doAfterSeconds(start_pause_timer, () => {
				startMove(BAT_MOVE_TYPE.MOVE_DOWN);
			}));
			audioSource = gameObject.GetComponent<AudioSource>();
		}

		public void config (BatShootingController _cont) {
			controller = _cont;
		}

		/// <summary>
		/// Any running move is stopped first so that two coroutines never drive the body at once.
		/// </summary>
		private void startMove (BAT_MOVE_TYPE _type) {
			move_type = _type;
			if (move_coroutine != null) {
				StopCoroutine(move_coroutine);
			}
			float scale = (start_bat_position.anchoredPosition - end_bat_position.anchoredPosition).y/max_fly_timer;
			if (_type == BAT_MOVE_TYPE.MOVE_UP) {
				scale = -scale;
			}
			// A descent restores full body scale after a death shrank it to zero and makes the bat
			// hittable again. A climb shows the carried bag and hides the one on the ground.
			if (move_type == BAT_MOVE_TYPE.MOVE_DOWN) {
				web.color = Color.white;
				body_animator.SetTrigger(die);
				start_pause_timer = -1;
				body.GetComponent<RectTransform>().localScale = new Vector3(1.0f, 1.0f, 1.0f);
				fly_bag.SetActive(false);
				is_untouchable = false;
				move_coroutine = StartCoroutine(move());
			} else {
				fly_bag.SetActive(true);
				ground_bag.SetActive(false);
				move_coroutine = StartCoroutine(move());
			}
		}

		public void updateFlyTimer (float inc_time) {
			// A change that would leave the flight under 3 seconds is ignored: from 9, an
			// increment of -7 is dropped, while -5 is applied and gives 4.
			if (max_fly_timer + inc_time < 3.0f) {
				return;
			}
			max_fly_timer += inc_time;
		}

		private IEnumerator move () {
			float elapsed_time = 0.0f;
			Vector2 from = move_type == BAT_MOVE_TYPE.MOVE_DOWN ? start_bat_position.anchoredPosition : end_bat_position.anchoredPosition;
			Vector2 to = move_type == BAT_MOVE_TYPE.MOVE_DOWN ? end_bat_position.anchoredPosition : start_bat_position.anchoredPosition;
			RectTransform body_rect = body.GetComponent<RectTransform>();
			bool scale_shadow = move_type == BAT_MOVE_TYPE.MOVE_UP;
			Vector3 from_scale = new Vector3(1.0f, 1.0f, 1.0f);
			Vector3 to_scale = new Vector3(0.0f, 0.0f, 0.0f);
			RectTransform shadow_rect = shadow.GetComponent<RectTransform>();
			while (elapsed_time < max_fly_timer) {
				elapsed_time += Time.deltaTime;
				body_rect.anchoredPosition = Vector2.Lerp(from, to, elapsed_time/max_fly_timer);
				// The shadow shrinks only while the bat climbs with the bag, so a bat that lost
				// the bag leaves the shadow as it is.
				if (scale_shadow && fly_bag.activeSelf) {
					shadow_rect.localScale = Vector3.Lerp(from_scale, to_scale, elapsed_time/max_fly_timer);
				}
				float foolHeght = web.rectTransform.rect.height;
				// The fill follows the body height and is 0.5 at y = 0; with a web 400 high, y =
				// -200 gives 1.0 and y = 200 gives 0.
				web.fillAmount = -body_rect.anchoredPosition.y/foolHeght+ 0.5f;
				yield return new WaitForEndOfFrame();
			}
			endMove();
		}

		private IEnumerator bagfall () {
			RectTransform shadow_rect = shadow.GetComponent<RectTransform>();
			RectTransform bag_rect = ground_bag.GetComponent<RectTransform>();
			ground_bag.SetActive(true);
			Vector3 from_scale = shadow_rect.localScale;
			Vector3 to_scale = new Vector3(1.0f, 1.0f, 1.0f);
			// The falling bag starts where the carried one is drawn, its offset added to the body
			// position. It lands at the ground spot saved in Start while the shadow grows back to
			// full size.
			Vector2 from_pos = fly_bag.GetComponent<RectTransform>().anchoredPosition + body.GetComponent<RectTransform>().anchoredPosition;
			Vector2 to_pos = ground_bag_pos;
			
			float elapsed_time = 0.0f;
			while (elapsed_time < bagfall_timer) {
				elapsed_time += Time.deltaTime;
				bag_rect.anchoredPosition = Vector2.Lerp(from_pos, to_pos, elapsed_time/bagfall_timer);
				shadow_rect.localScale = Vector3.Lerp(from_scale, to_scale, elapsed_time/bagfall_timer);
				yield return new WaitForEndOfFrame();
			}
		}

		/// <summary>
		/// Marks the bat untouchable so that later shots pass through. Over death_timer it fades
		/// the web, drifts the body toward a random point within 200 horizontally and 100
		/// vertically and shrinks it to nothing, then schedules the next descent.
		/// </summary>
		private IEnumerator death () {
			audioSource.Play();
			is_untouchable = true;
			float elapsed_time = 0.0f;
			Vector3 from_scale = new Vector3(1.0f, 1.0f, 1.0f);
			Vector3 to_scale = new Vector3(0.0f, 0.0f, 0.0f);
			RectTransform body_rect = body.GetComponent<RectTransform>();
			Vector2 from_pos = body_rect.anchoredPosition;
			Vector2 to_pos = new Vector2(UnityEngine.Random.Range(from_pos.x-200, from_pos.x+200), UnityEngine.Random.Range(from_pos.y-100, from_pos.y+100));
			body_animator.SetTrigger(die);
			while (elapsed_time < death_timer) {
				float t = elapsed_time/death_timer;
				web.color = new Color(1.0f, 1.0f, 1.0f, 1.0f-t);
				elapsed_time += Time.deltaTime;
				body_rect.anchoredPosition = Vector2.Lerp(from_pos, to_pos, t);
				body_rect.localScale = Vector3.Lerp(from_scale, to_scale, t);
				yield return new WaitForEndOfFrame();
			}
			StartCoroutine(CommonIncludes.doAfterSeconds(pause_timer, () => {
				startMove(BAT_MOVE_TYPE.MOVE_DOWN);
			}));
		}

		/// <summary>
		/// A finished descent turns into a climb. A climb that kept the bag completes the task and
		/// hides the body. A climb without the bag makes the bat untouchable and rest for
		/// pause_timer before it descends again.
		/// </summary>
		private void endMove () {
			move_coroutine = null;
			if (move_type == BAT_MOVE_TYPE.MOVE_DOWN) {
				body_animator.SetTrigger(grab);
				startMove(BAT_MOVE_TYPE.MOVE_UP);
			} else if (fly_bag.activeSelf) {
				task_complete = true;
				body.SetActive(false);
			} else {
				is_untouchable = true;
				body_animator.SetTrigger(die);
				StartCoroutine(CommonIncludes.doAfterSeconds(pause_timer, () => {
					startMove(BAT_MOVE_TYPE.MOVE_DOWN);
				}));
			}
		}

		/// <summary>
		/// The carried bag is tested first, and a hit on it leaves the bat alive. Silver colliders
		/// are checked before bronze ones, and the first hit ends the search.
		/// </summary>
		public bool searchCollision (Bounds bullet) {
			if (task_complete || is_untouchable) {
				return false;
			}

			if (fly_bag.activeSelf) {
				if (bag_collider.bounds.Intersects(bullet)) {
					fly_bag.SetActive(false);
					StartCoroutine(bagfall());
					addPoints(500);
					++down_bag_count;
					return true;
				}
			}

			foreach (Collider2D collider in silver_collider) {
				if (isIntersects(collider, bullet, 300)) {
					++down_bat_count;
					return true;
				}
			}
			foreach (Collider2D collider in bronze_collider) {
				if (isIntersects(collider, bullet, 150)) {
					++down_bat_count;
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// A hit halts the current flight, drops the bag if it is still carried and starts the
		/// death sequence.
		/// </summary>
		private bool isIntersects (Collider2D _collider, Bounds _bullet, int add_points) {
			if (_collider.bounds.Intersects(_bullet)) {
				if (move_coroutine != null) {
					StopCoroutine(move_coroutine);
				}
				if (fly_bag.activeSelf) {
					fly_bag.SetActive(false);
					StartCoroutine(bagfall());
				}
				StartCoroutine(death());
				addPoints(add_points);
				return true;
			}
			return false;
		}

		public bool isComplete () {
			return task_complete;
		}

		private void addPoints (int count) {
			// Without a controller set through config, the points are discarded.
			if (controller) {
				controller.addScore(count, body.transform.position);
			}
		}
	}
}
