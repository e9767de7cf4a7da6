/*
 * Sets CUnitController's inc_work_speed flag at once and, 0.1 seconds later, speeds units up by
 * speed_up_value or back down by the same amount.
 */
using UnityEngine;

namespace game
{
	public class SpeedUpController : MonoBehaviour 
	{
	    public float speed_up_value = 4f;

		public SpeedUpController() {}

		public void enableAltar(bool b)
		{
		    CUnitController.Instance.inc_work_speed = b;

			StartCoroutine(CommonIncludes.doAfterSeconds(0.1f, ()=>
			{
                if(b) CUnitController.Instance.speedUp(speed_up_value);
                else CUnitController.Instance.speedUp(-speed_up_value);
			}));			
		}
	}
}
