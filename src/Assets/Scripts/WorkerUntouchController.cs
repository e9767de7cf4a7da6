/*
 * Each frame, compares the worker count with the count from the last pass. On a difference, it
 * adds WorkerUntouch to every worker that lacks it, mercenaries included, and applies the current
 * untouch state. enableUntouch sets that state on all workers that already have the script.
 */
using System;
using UnityEngine;

namespace game
{
	public class WorkerUntouchController : MonoBehaviour {

		
		int workers_with_untouch_script = 0;
		bool untouch_enabled = false;

		void Update ()
		{
			if (workers_with_untouch_script != CUnitController.Instance.getWorkers().Count) {
				addUntouchScript();
				
			}
		}
		
		void addUntouchScript() {
			int worker_count = 0;
			foreach (CWorker w in CUnitController.Instance.getWorkers()) {
				if (w.gameObject.GetComponent<WorkerUntouch> () == null ) {
					w.gameObject.AddComponent<WorkerUntouch> ();
					w.gameObject.GetComponent<WorkerUntouch> ().enableUntouch (untouch_enabled);
				
				}
				// Every worker is counted, so the next check stays quiet until the list size
				// changes.
				worker_count++;
			}
			workers_with_untouch_script = worker_count;
			
		}

		
		public void enableUntouch (bool b)
		{
			untouch_enabled = b;

			foreach (CWorker w in CUnitController.Instance.getWorkers()) {
				if (w.gameObject.GetComponent<WorkerUntouch>()) {
					w.gameObject.GetComponent<WorkerUntouch>().enableUntouch(b);
				}
			}

		}



	}

}
