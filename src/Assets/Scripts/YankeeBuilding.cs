/*
 * Runs a production building whose worker places each wrap a CUniversalObject. Update matches
 * every place with the worker standing there and hides that worker. While any place is staffed, it
 * sends workers returning with bags of resource to helper_object and starts the production and
 * bonus coroutines. addProductToQueue turns the helper's bag into a queued amount, which
 * workUpdate pays out one work_timer at a time, scaled by the upgrade level; showFreeObject adds a
 * fixed bonus at intervals. occupyBuilding and deoccupyBuilding switch the building between its
 * captured and built presentations.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

namespace game {
	public class YankeeBuilding : MonoBehaviour {

		public Sprite resource;
		public CUniversalObject helper_object;
		public CUniversalObject free_object;
		public List<GameObject> work_animations;
		public List<WorkerPlaceInBuilding> workplaces;

		public float work_timer = 4.0f;
		public float inc_ratio = 1.5f;
		public float free_object_timer = 10.0f;

		private bool animation_active;
		private float current_timer;
		private float current_free_object_timer;
		private CUniversalObject uni_object;
		private Queue<int> products;
		private bool coroutine_worked;
		private int max_enable_workers;
		private UpgradeBuilding upgrader;
		private CEnemy occupy_enemy;
		private GameObject occupy_marker;
		private string default_building_title;

		public Slider timing_slider { get; private set; }

	    // Use this for initialization
	    private void Start() {
			uni_object = gameObject.GetComponent<CUniversalObject>();
			upgrader = gameObject.GetComponent<UpgradeBuilding>();
			// Without both companion components the script removes itself and does nothing
			// further.
			if (uni_object == null || upgrader == null) {
				Destroy(this);
				return;
			}

			products = new Queue<int>();
			timing_slider = CommonIncludes.getChildGameObject(gameObject, "queue_timing").GetComponent<Slider>();
			timing_slider.gameObject.SetActive(false);
			occupy_marker = CommonIncludes.getChildGameObject(gameObject, "mummy_danger");

			default_building_title = uni_object.NameTitle;
		}
		
		/// <summary>
		/// current_timer and the queued products survive this reset, so a later workUpdate resumes
		/// from the partial progress.
		/// </summary>
		public void resetAllWorkers () {
			foreach (WorkerPlaceInBuilding place in workplaces) {
				if (place.worker) {
					place.worker.setVisible(true);
					place.uni_object.finishWorking(place.worker);
					place.worker = null;
					place.button_image.color = CommonIncludes.ConvertColor(160, 160, 160, 180);
					place.button.GetComponent<ButtonBubble>().Title = "add_worker";
				}
			}
			
			StopAllCoroutines();
			coroutine_worked = false;
			animation_active = false;
			enableAnimations (false);
		}

		private void enableAnimations (bool b) {
			// An Animator takes precedence over a ParticleSystem on the same object, and objects
			// with neither are skipped.
			foreach (GameObject obj in work_animations) {
				if (obj.GetComponent<Animator>()) {
					if (b) {
						obj.GetComponent<Animator>().Play("active");
					} else {
						obj.GetComponent<Animator>().Play("stop");
					}
				} else if (obj.GetComponent<ParticleSystem>()) {
					if (b) {
						obj.GetComponent<ParticleSystem>().Play();
					} else {
						obj.GetComponent<ParticleSystem>().Stop();
					}
				}
			}
		}

		private void updateUpgrade () {
			// Upgrade 1 gives two usable places, so stars show on the first two entries of
			// workplaces.
			max_enable_workers = upgrader.Upgrade + 1;
			workplaces[0].button.gameObject.SetActive(max_enable_workers > 0);
			
			for (int i = 0; i < workplaces.Count; ++i) {
				if (workplaces[i].star) {
					workplaces[i].star.SetActive(i < max_enable_workers);
				}
			}
		}

		public void buttonPress (Button _button) {
			WorkerPlaceInBuilding place = workplaces.Find (p => p.button == _button);
			if (place == null) {
				return;
			}
			// For an empty place, a marker state above zero means a request is already pending.
			// Otherwise the click is forwarded, and its result decides between showing the button
			// marker and the road_blocked hint.
			if (place.worker == null) {
				if (place.uni_object.getVMarkerState() > 0) {
					return;
				}
				
				place.uni_object.OnMouseUp();
				if (place.uni_object.getVMarkerState() > 0) {
					place.button_marker.enabled = true; 
				} else {
					_button.GetComponent<ButtonBubble>().WeakTitle = "road_blocked";
				}
			} else {
				place.worker.setVisible(true);
				place.uni_object.finishWorking(place.worker);
				place.worker = null;
				// Production and animations stop only when no place has a worker left.
				if (workplaces.Find (w => w.worker != null) == null) {
					StopAllCoroutines();
					coroutine_worked = false;
					animation_active = false;
					enableAnimations (false);
				}
				place.button_image.color = CommonIncludes.ConvertColor(160, 160, 160, 180);
				_button.GetComponent<ButtonBubble>().Title = "add_worker";	
			}
			
			// This is set only after a handled click; the early returns above leave it untouched.
			CLevelController.Instance.block_object_click = true;
		}

		public void buttonRightClick (Button _button) {
			WorkerPlaceInBuilding place = workplaces.Find (p => p.button == _button);
			if (place == null) {
				return;
			}

			place.uni_object.rightClick();
		}
		
	    // Update is called once per frame
	    private void Update() {
			// An upgrade change is applied in a frame of its own, and the rest of Update waits for
			// the next frame.
			if (max_enable_workers != upgrader.Upgrade + 1) {
				updateUpgrade();
				return;
			}
			bool has_workers = false;
			foreach (WorkerPlaceInBuilding place in workplaces) {
				if (place.button_marker.enabled) {
					if (place.uni_object.getVMarkerState() == 0) {
						place.button_marker.enabled = false;
					}
				}
				
				// place.worker is reread every frame. A worker that is still visible has just
				// arrived, so it is hidden and its button switches to the stop option.
				place.worker = place.uni_object.getFirstWorker();
				if (place.worker) {
					has_workers = true;
					if (place.worker.isVisible()) {
						place.worker.setVisible(false);
						place.button_marker.enabled = false;
						place.button_image.color = CommonIncludes.ConvertColor(255, 255, 255, 255);
						place.button.GetComponent<ButtonBubble>().Title = "stop_working";	
					}
				}
			}
			
			// send workers, who have bags to helper object
			if (has_workers) {
				foreach (CWorker worker in CUnitController.Instance.getWorkers()) {
					// Only workers on their way back with a bag that holds this building's
					// resource are redirected, and only if they have no target and are not scared.
					if (worker.getCurrentStateInfo().IsName("GoBackWithBag") && worker.is_bag && 
					    worker.getTarget() == null && !worker.isWorkerScary() && worker.bagContainsKey(resource)) {
						worker.addTarget(helper_object, CWaypoins.Instance.getPoint(helper_object.getPlacePos()).position);
					}
				}

				// coroutine_worked keeps a second workUpdate from starting while one is draining
				// the queue.
				if (products.Count > 0 && !coroutine_worked) {
					StartCoroutine(workUpdate());
				}
				// The bonus timer and animations start once and keep running until the staff is
				// cleared through buttonPress or resetAllWorkers.
				if (!animation_active) {
					animation_active = true;
					StartCoroutine(showFreeObject());
					enableAnimations (true);
				}
			}
		}

		public void addProductToQueue () {
			CWorker worker = helper_object.getFirstWorker();
			if (worker) {
				// An empty bag enqueues nothing, but the bag is reset either way.
				int count = worker.getBagProductCount(resource);
				if (count > 0) {
					products.Enqueue(count);
				}
				worker.resetBag();
			}
		}

		private IEnumerator workUpdate () {
			coroutine_worked = true;
			timing_slider.gameObject.SetActive(true);
			while (products.Count > 0) {
				// Every queued product waits a full work_timer, shown on timing_slider, before it
				// pays out.
				while (current_timer < work_timer) {
					current_timer += Time.deltaTime;
					timing_slider.value = Mathf.Lerp(0.0f, 1.0f, current_timer/work_timer);
					yield return new WaitForEndOfFrame();
				}

				float _product = products.Dequeue();
				current_timer = 0.0f;
				ResourceList income_res = new ResourceList();
				int worker_count = upgrader.Upgrade + 1;
				// Each upgrade level adds 0.5 to inc_ratio. With 1.5 and Upgrade 1 the ratio is
				// 2.0, so a product of 10 yields 20; the cast truncates, so 5 at 1.5 yields 7.
				float _ratio = inc_ratio + (worker_count-1) * 0.5f;
				int income_count = (int)(_product * _ratio);
				income_res.Add(resource, income_count);
				CLevelController.Instance.AddResource(income_res, transform.position, string.Empty);
			}
			timing_slider.gameObject.SetActive(false);
			coroutine_worked = false;
			yield break;
		}

		private IEnumerator showFreeObject () {
			current_free_object_timer = 0.0f;

			while (true) {
				current_free_object_timer += Time.deltaTime;
				// The test is strictly greater, so the 20-unit bonus lands on the first frame past
				// free_object_timer and the counter restarts from zero.
				if (current_free_object_timer > free_object_timer) {
					current_free_object_timer = 0.0f;
					CLevelController.Instance.AddResource(new ResourceList(resource, 20), transform.position, "+");
				}
				yield return new WaitForEndOfFrame();
			}
		}

		/// <summary>
		/// Hides the worker button, switches to the occupy stage and the build canvas, and keeps
		/// the building clickable with its collider enabled.
		/// </summary>
		public void occupyBuilding (CEnemy enemy = null) {
			workplaces[0].button.gameObject.SetActive(false);
			occupy_enemy = enemy;
			uni_object.config.setStageByName("occupy");
			if (occupy_marker) {
				occupy_marker.SetActive(true);
			}
			CommonIncludes.getChildGameObject(gameObject, "indicator").SetActive(false);
			CommonIncludes.getChildGameObject(gameObject, "build_canvas").GetComponent<Canvas>().enabled = true;
			CommonIncludes.getChildGameObject(gameObject, "canvas").GetComponent<Canvas>().enabled = false;
			uni_object.NameTitle = "captured_by_mummy";
			uni_object.config.getCurrentStage().not_press = false;
			gameObject.GetComponent<Collider2D>().enabled = true;
		}

		public void deoccupyBuilding () {
			workplaces[0].button.gameObject.SetActive(true);
			uni_object.config.setStageByName("build");
			if (occupy_enemy) {
				occupy_enemy.HitEnemy(-1);
			}
			occupy_enemy = null;
			if (occupy_marker) {
				occupy_marker.SetActive(false);
			}
			// The indicator, the press state and the collider come back only when another upgrade
			// is available.
			CommonIncludes.getChildGameObject(gameObject, "indicator").SetActive(upgrader.hasNextUpgrade());
			CommonIncludes.getChildGameObject(gameObject, "build_canvas").GetComponent<Canvas>().enabled = false;
			CommonIncludes.getChildGameObject(gameObject, "canvas").GetComponent<Canvas>().enabled = true;
			uni_object.NameTitle = default_building_title;
			uni_object.config.getCurrentStage().not_press = !upgrader.hasNextUpgrade();
			gameObject.GetComponent<Collider2D>().enabled = upgrader.hasNextUpgrade();
		}
	}
}
