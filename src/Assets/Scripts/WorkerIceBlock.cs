/*
 * Freezes the worker it is attached to for a set time, shown on the ice block's freeze_timing
 * slider, then restores and releases it. createIceBlockObject spawns the ice block and sets the
 * timing, and must run before Start, since the freezeMe coroutine that Start launches reads
 * need_disable once on entry. The freeze ends early when the ice block has no current stage;
 * either way unfreeze removes the block and this component.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

namespace game
{
	public class WorkerIceBlock : MonoBehaviour
	{
		float freeze_timer = 25f;
		bool need_disable = true;

		private SkinnedMeshRenderer rend;
		private CWorker worker;
		private CUniversalObject iceblock_obj;

		private Vector3 worker_pos;
		private Slider timing;

		private void Start()
		{
			var body_obj = CommonIncludes.getChildGameObject(gameObject, "body");
			worker = gameObject.GetComponent<CWorker>();

			if(!body_obj || !worker)
			{
				Destroy(this);
				return;
			}

			rend = body_obj.GetComponent<SkinnedMeshRenderer>();
			StartCoroutine(freezeMe());
		}

		private IEnumerator freezeMe()
		{
			if(need_disable)
			{
				worker.enableAnimator(false);
			}
			else
			{
				worker.setEffectByName("contusion", true);
			}

			worker_pos = worker.transform.position;

			if(need_disable)
				worker.transform.position = new Vector3(worker_pos.x, worker_pos.y, worker_pos.z + 0.55f);

			float elapsed_time = 0f;

			while(elapsed_time < freeze_timer)
			{
				elapsed_time += Time.deltaTime;

				// The slider goes from 0 to 1 with elapsed time, so 12.5 of 25 seconds shows 0.5.
				if(timing)
					timing.value = Mathf.Lerp(0f, 1f, elapsed_time / freeze_timer);

				yield return new WaitForEndOfFrame();
			}

			unfreeze();
		}

		private void Update()
		{
			if(iceblock_obj && iceblock_obj.config.getCurrentStage() == null)
			{
				StopAllCoroutines();
				unfreeze();
			}
		}

		public void createIceBlockObject(CUniversalObject prefab, float _freeze_timer = 25f, bool _need_disable = true)
		{
			freeze_timer = _freeze_timer;
			need_disable = _need_disable;

			iceblock_obj = Instantiate<CUniversalObject>(prefab);

			// Timers above 1000 put the block 5 units lower in z, others 0.15; a 25 second freeze
			// uses 0.15.
			float delta = _freeze_timer > 1000 ? 5f : 0.15f;

			iceblock_obj.transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z - delta);

			iceblock_obj.LevelStart();

			if(CInGameBonus.unfreeze_free && iceblock_obj.config.getStageByName("press_stage") != null)
				iceblock_obj.config.getStageByName("press_stage").Need.Resources.AddBaseResource(new int[] {0, 0, 0, -20});

			timing = CommonIncludes.getChildGameObject(iceblock_obj.gameObject, "freeze_timing").GetComponent<Slider>();

			// The bonus shortens the duration after the block is set up, e.g. 25 minus a bonus of
			// 5 gives 20 seconds.
			freeze_timer -= CInGameBonus.unfreeze_timer;
		}

		private void unfreeze()
		{
			StopAllCoroutines();

			if(need_disable)
				worker.transform.position = worker_pos;
			
			worker.enableAnimator(true);
			worker.setEffectByName("contusion", false);
			worker.liberateMe(0f);

			if(iceblock_obj)
			{
				CUnitController.Instance.removeWorkerTarget(iceblock_obj, false);
				Destroy(iceblock_obj.gameObject);
			}

			Destroy(this);
		}
	}
}
