/*
 * Traps visible E_WORKER units in long-lived ice blocks and shows the altar's exclamation for 3
 * seconds.
 */
using UnityEngine;

namespace game
{
	public class HarvestOfLife : MonoBehaviour 
	{
        public CUniversalObject iceblock_prefab;		
		
		public HarvestOfLife() {}

		public void enableAltar()
		{
			foreach(var worker in CUnitController.Instance.getAllWarkersByType(E_PEOPLE_TYPE.E_WORKER))
			{
				// Because of the && ordering, takeCaptiveMe runs only for visible workers without
				// an ice block, and the block is added only when it returns true.
				if(!worker.GetComponent<WorkerIceBlock>() && worker.isVisible() && worker.takeCaptiveMe(null))
				{
                    worker.gameObject.AddComponent<WorkerIceBlock>().createIceBlockObject(iceblock_prefab, 100000f, false);			
                }
			}

			this.gameObject.GetComponent<Exclamation>().activate(true);
			StartCoroutine(CommonIncludes.doAfterSeconds(3f, ()=> {this.gameObject.GetComponent<Exclamation>().activate(false);}));
		}
	}
}
