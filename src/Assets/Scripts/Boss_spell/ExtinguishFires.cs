/*
 * Finishes every level object fetched under the name fire, calling finishWorking with null on
 * each.
 */
using UnityEngine;
using System.Collections.Generic;

namespace game
{
	public class ExtinguishFires : MonoBehaviour 
	{					
		public ExtinguishFires() {}

		public void enableAltar()
		{
			List<CUniversalObject> fires = CLevelController.Instance.getUniObjects("fire");

			fires.ForEach((f) => f.finishWorking(null));
		}
	}
}
