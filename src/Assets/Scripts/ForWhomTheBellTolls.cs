/*
 * Turns a clicked bell into a rally point: a left click plays the press and ring animations and,
 * at most once per half second, rings the sound and sends eligible workers to the bell, while a
 * right click over it clears that target from workers. Two flags gate the timing: anim_active
 * keeps the 2.8 second ring animation from restarting, and press_blocked debounces the gathering.
 */
using UnityEngine;
using System.Collections.Generic;

namespace game
{
	public class ForWhomTheBellTolls : MonoBehaviour
	{
		private Animator image_anim;
		private Animator ring_anim;
		private bool anim_active = false;
		private bool press_blocked = false;
		private CUniversalObject uni_object;

		private void Start()
		{
			image_anim = gameObject.transform.Find("main_image").GetComponent<Animator>();
			ring_anim = CommonIncludes.getChildGameObject(gameObject, "ring").GetComponent<Animator>();
			uni_object = gameObject.GetComponent<CUniversalObject>();
		}

		public void OnMouseUp()
		{
			if(CLevelController.Instance.isUIPanelVisible())
				return;

			image_anim.Play("pressed");

			if(!anim_active)
			{
				anim_active = true;
				ring_anim.Play("bell_active");
				StartCoroutine(CommonIncludes.doAfterSeconds(2.8f, delegate 
				{
					ring_anim.Play("default");
					anim_active = false;
				}));
			}

			// The press animation and ring still play when blocked; only the sound and worker
			// gathering are debounced.
			if(press_blocked)
				return;

			uni_object.StartSound(LevelSounds.Instance.bell);
			press_blocked = true;

			StartCoroutine(CommonIncludes.doAfterSeconds(0.5f, delegate
			{
				press_blocked = false;
			}));

			// Armed workers, those in PauseWait, and those working at a bonfire are dropped from
			// the list and never summoned.
			List<CWorker> workers = CUnitController.Instance.getAllWarkersByType(E_PEOPLE_TYPE.E_WORKER);

			//Исключаем вооруженных
			workers.RemoveAll(item => item.GetComponent<FightingWeapon>() || item.getCurrentStateInfo().IsName("PauseWait"));
			//Исключаем работающих в костры
			workers.RemoveAll(item =>
			{ 
				if(item.getCurrentStateInfo().IsName("Work") && item.getTarget() != null && item.getTarget().Name == "bonfire")
					return true;
				return false;
			});

			CUnitController.Instance.removeAllWorkerTargets();

			foreach(var item in workers)
			{
				if(item.isWorkerScary() || !item.isVisible() || item.getTarget() == uni_object)
					continue;

				CUnitController.Instance.removeWorkerTarget(item.getTarget(), false);
				item.addTarget(uni_object, transform.position);
			}
		}

		private void OnMouseOver()
		{
			if(Input.GetMouseButtonUp(1))
			{
				CUnitController.Instance.removeWorkerTarget(uni_object, true);
			}
		}
	}
}
