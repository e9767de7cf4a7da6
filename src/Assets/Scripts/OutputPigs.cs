/*
 * Restarts every empty enemy base on its named path, skipping bases whose blocking object still
 * has a current stage.
 */
using UnityEngine;

namespace game
{
	public class OutputPigs : MonoBehaviour
	{
		public void nextPigs()
		{
			foreach(var en in CEnemyController.Instance.enemies_base)
			{
				if(en.currentCount == 0)
				{
					if(!en.block_object || en.block_object.config.getCurrentStage() == null)
					{
						en.disableBase();
						en.enableBase(CEnemyController.Instance.getPathByName(en.path_name), true);
					}
				}
			}
		}
		
	}
}
