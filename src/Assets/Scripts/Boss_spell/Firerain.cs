/*
 * Completes disabled firerain pillars: all of them when there are four or fewer, otherwise four
 * consecutive ones from a random start that wrap past the end of the list. It then shows the
 * exclamation for 2 seconds.
 */
using UnityEngine;
using System.Collections.Generic;

namespace game
{
	public class Firerain : MonoBehaviour
	{		
		public Firerain() {}

		public void enableAltar()
		{
			List<CUniversalObject> disabled_pillars = CLevelController.Instance.objects_list.FindAll(obj => (obj.Name == "firerain"));
			// getCurrentStage() must be non-null for every firerain object, because StageName is
			// read from it directly.
			disabled_pillars.RemoveAll((p) => p.config.getCurrentStage().StageName != "disable");
			if(disabled_pillars.Count == 0) return;

			if(disabled_pillars.Count <= 4) 
			{
				disabled_pillars.ForEach((p)=> p.finishWorking(null));
			}
			else
			{
				// Example with 6 pillars: Random.Range excludes 6, so a start of 4 finishes
				// indices 4, 5, 0 and 1.
				int start_num = UnityEngine.Random.Range(0, disabled_pillars.Count);
				
				disabled_pillars[start_num].finishWorking(null);
				disabled_pillars[((start_num+1) % disabled_pillars.Count)].finishWorking(null);
				disabled_pillars[((start_num+2) % disabled_pillars.Count)].finishWorking(null);
				disabled_pillars[((start_num+3) % disabled_pillars.Count)].finishWorking(null);
			}
		
			this.gameObject.GetComponent<Exclamation>().activate(true);
			StartCoroutine(CommonIncludes.doAfterSeconds(2f, ()=>
			{
				this.gameObject.GetComponent<Exclamation>().activate(false);
			}));
		}
	}
}
