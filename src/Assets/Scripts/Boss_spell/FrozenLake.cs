/*
 * Ties the lakes and this altar's press_stage price to the level's workers. enableAltar advances
 * every lake to its next stage and fades its main image in or out. Update strips positive entries
 * from the press_stage need while no E_WORKER is free of road problems, and restores the copy
 * saved in Start once one is.
 */
using UnityEngine;
using System.Collections.Generic;

namespace game
{
	public class FrozenLake : MonoBehaviour 
	{
		private ResourceList default_need;
		private CUniversalObject uni_object;

		/// <summary>
		/// Records which price is applied, so Update switches it only when the state changes and
		/// not on every frame.
		/// </summary>
		private bool reset_price = false;

		void Start()
		{
			uni_object = gameObject.GetComponent<CUniversalObject>();
			default_need = uni_object.config.getStageByName("press_stage").Need.Resources.Copy();
		}

		public void enableAltar(bool b)
		{
			foreach (var lake in CLevelController.Instance.objects_list)
			{
				if(lake.Name == "lake")
				{
					SpriteRenderer main_image = CommonIncludes.getChildGameObject(lake.gameObject, "main_image").GetComponent<SpriteRenderer>();
					lake.GoToNextStage();
					if(b)
					{
						StartCoroutine(CommonIncludes.universalTimeLerp(0f, 1f, 1f, (float v)=> main_image.color = new Color(1f, 1f, 1f, v)));
					}
					else
					{
						StartCoroutine(CommonIncludes.universalTimeLerp(1f, 0f, 1f, (float v)=> main_image.color = new Color(1f, 1f, 1f, v)));
					}
				}
			}

			// When b is false, each worker for which isWorkerScary returns false runs
			// searchColliders again.
			if(!b)
			{
				foreach (var w in CUnitController.Instance.getWorkers())
                {
                    if(!w.isWorkerScary())
					    w.searchColliders();
                }
			}
		}

		void Update()
		{
			List<CWorker> workers = CUnitController.Instance.getAllWarkersByType(E_PEOPLE_TYPE.E_WORKER);
			workers.RemoveAll(w => w.hasProblemOnRoad());

			if (workers.Count == 0 && !reset_price)
			{
				reset_price = true;
				uni_object.config.getStageByName("press_stage").Need.Resources.RemovePositiveValues();
			}
			else if (workers.Count > 0 && reset_price)
			{
				reset_price = false;
				uni_object.config.getStageByName("press_stage").Need.Resources = default_need.Copy();
			}
		}
	}
}
