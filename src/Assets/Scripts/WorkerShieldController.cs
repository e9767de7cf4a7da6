/*
 * Each frame, compares the worker count with the count from the last pass. On a difference, it
 * adds WorkerShield to every worker that lacks it, except mercenaries, and applies the current
 * shield state. enableShields sets that state on all workers that already have the script.
 */
using System;
using UnityEngine;

namespace game
{
	public class WorkerShieldController : MonoBehaviour
	{

		int workers_with_shield_script = 0;
		bool shields_enabled = false;

		void Update ()
		{
			if (workers_with_shield_script != CUnitController.Instance.getWorkers ().Count) {
				addShieldScript();
				
			}
		}

		void addShieldScript() {
			int worker_count = 0;
			foreach (CWorker w in CUnitController.Instance.getWorkers()) {
				if (w.gameObject.GetComponent<WorkerShield> () == null && w.unit_type != E_PEOPLE_TYPE.E_MERCENARY) {
					w.gameObject.AddComponent<WorkerShield> ();
					w.gameObject.GetComponent<WorkerShield> ().enableShield (shields_enabled);

				}
				// Every worker is counted, including mercenaries and workers that already had the
				// script, so the stored count matches the full worker list.
				worker_count++;
			}
			workers_with_shield_script = worker_count;
		
		}

		public void enableShields (bool b)
		{
			shields_enabled = b;	
			foreach (CWorker w in CUnitController.Instance.getWorkers()) {
				if (w.gameObject.GetComponent<WorkerShield> ()) {
					w.gameObject.GetComponent<WorkerShield> ().enableShield (b);
				}
			}
			
			
		}
		

		

	}

}
