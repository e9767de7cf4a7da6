/*
 * Frees one ice block per call: the first block, in name order, that still has a current stage is
 * finished.
 */
using UnityEngine;
using System.Collections.Generic;

namespace game
{
	public class UnfreezeWorker : MonoBehaviour 
	{
		List<CUniversalObject> iceblocks;
		
		public UnfreezeWorker() {}

		public void enableAltar()
		{
			if(iceblocks == null)
			{
				iceblocks = CLevelController.Instance.getUniObjects("ice");
				iceblocks.Sort(SortByName);
			}

			CUniversalObject ice_to_unfreeze = iceblocks.Find(i => i.config.getCurrentStage() != null);
			if(ice_to_unfreeze)
			{
				ice_to_unfreeze.finishWorking(null);
			}
		}

		/// <summary>
		/// String CompareTo is not numeric, so ice10 sorts before ice2.
		/// </summary>
		private static int SortByName(CUniversalObject o1, CUniversalObject o2) {
			return o1.name.CompareTo( o2.name);
		}
	}
}
