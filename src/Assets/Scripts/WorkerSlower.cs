/*
 * Applies a timed worker slowdown through CUnitController.speedUp(-2) and undoes it with
 * speedUp(2) after work_timer seconds or on resetSlow; slow_enabled keeps the two calls paired, so
 * repeated Slow calls do not stack.
 */
using UnityEngine;
using UnityEngine.UI;

namespace game
{
	public class WorkerSlower : MonoBehaviour
	{
		public float work_timer = 20f;
		private bool slow_enabled = false;
		
		public void Slow()
		{
			if (slow_enabled)
				return;
			slow_enabled = true;
			CUnitController.Instance.speedUp(-2f, true, "slow_particle", true);

			StartCoroutine(CommonIncludes.doAfterSeconds(work_timer, delegate 
			{
				slow_enabled = false;
				CUnitController.Instance.speedUp(2f, false, "slow_particle", true);	
			}));
		}
		
		public void resetSlow()
		{
			print("reset slow");

			if(slow_enabled)
			{
				//Отключаем таймер слоу
				StopAllCoroutines();
				slow_enabled = false;
				CUnitController.Instance.speedUp(2f, false, "slow_particle", true);
			}
		}
	}
}
