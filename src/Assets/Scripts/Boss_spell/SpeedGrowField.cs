/*
 * Shortens the cooldown work time of every food_field by delta_time while enabled and adds it back
 * when disabled; the leafs child is shown only while enabled.
 */
using UnityEngine;


namespace game
{
	public class SpeedGrowField : MonoBehaviour 
	{
	    public int delta_time = 8;
		public SpeedGrowField() {}	
		public void enableAltar(bool b)
		{
			foreach (var field in CLevelController.Instance.objects_list)
			{
				if(field.Name == "food_field")
				{
					field.reduceWorkTime( b? delta_time : -delta_time, "cooldown");
					CommonIncludes.getChildGameObject(field.gameObject, "leafs").SetActive(b); 
				}
			}
		}
	}
}
