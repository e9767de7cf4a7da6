/*
 * Completes every tree still at stage inactive and restarts its main image's grow animation; layer
 * -1 lets the Animator pick the layer that holds that state.
 */
using UnityEngine;

namespace game
{
	public class GrowUpTree : MonoBehaviour 
	{
		public GrowUpTree() {}

		public void grow()
		{
			foreach (var tree in CLevelController.Instance.objects_list)
			{
				if (tree.Name == "tree" && tree.config.getCurrentStage().StageName == "inactive")
				{
					tree.finishWorking(null);
					CommonIncludes.getChildGameObject(tree.gameObject, "main_image").GetComponent<Animator>().Play("grow", -1);
				}
			}
		}
	}
}
