/*
 * Watches a radar zone and captures the first worker there that accepts captivity, pinning it at
 * the radar and advancing the trap's stage. Once the trap's configuration has no current stage,
 * the worker is released to its original position and the component disables itself. A static
 * counter shared by all traps tracks workers held at once and adds captive_trap award progress
 * while it is three or more.
 */
using UnityEngine;

namespace game
{
	public class Trap : MonoBehaviour
	{
		private CUniversalObject uni_object;
		public Collider2D radar;
		public Sprite objective_image;
		private static int full_captivated = 0;

		private Vector3 worker_pos;
		private CWorker worker;
		
		private bool catch_state = true;

		private void Start()
		{
			uni_object = gameObject.GetComponent<CUniversalObject>();

			if(!uni_object)
			{
				Destroy(this);
				return;
			}

			radar.transform.position = new Vector3(radar.transform.position.x, radar.transform.position.y, 200);
		}

		private void Update()
		{
			if(catch_state)
			{
				var workers = CUnitController.Instance.getWorkersInZone(radar.bounds, true);

				foreach(var w in workers)
				{
					if(w.takeCaptiveMe(null))
					{
						uni_object.GoToNextStage();

						worker = w;

						StartCoroutine(CommonIncludes.doAfterSeconds(0.5f, delegate 
						{ 
							worker.setEffectByName("contusion", true);
						}));

						worker_pos = worker.transform.position;
						worker.transform.position = new Vector3(radar.transform.position.x, radar.transform.position.y, worker_pos.z + 0.17f);

						gameObject.GetComponent<Collider2D>().enabled = true;
						CommonIncludes.getChildGameObject(gameObject, "main_image").GetComponent<Animator>().Play("active");

						catch_state = false;

						CLevelController.Instance.AddHidenResources(objective_image, 1);
						
						addFullCaptivated();
						
						break;	
					}
				}
			}
			else
			{
				if(worker && uni_object.config.getCurrentStage() == null)
				{
					worker.liberateMe(0f);
					worker.transform.position = worker_pos;
					worker = null;
					gameObject.GetComponent<Trap>().enabled = false;

					addFullCaptivated(-1);
				}
			}
		}
		
		
		/// <summary>
		/// Runs on both capture and release, so a decrement that leaves the count at three or more,
		/// such as 4 to 3, also adds progress.
		/// </summary>
		private static void addFullCaptivated(int inc = 1)
		{
			full_captivated += inc;
			
			if(full_captivated >= 3)
				CInGameAwards.Instance.addProgress("captive_trap", 1);
		}
	}
}
