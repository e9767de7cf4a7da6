/*
 * Resets every gold_mine object to stage active1 with NextStage 2, switches its main image to
 * ratio 0, plays its gold_anim particles and re-enables its 2D collider.
 */
using UnityEngine;

namespace game
{
	public class GrowUpGold : MonoBehaviour
	{
		public GrowUpGold() {}

		public void grow()
		{
			foreach (var gold in CLevelController.Instance.objects_list)
			{
				if (gold.Name == "gold_mine")
				{
					gold.config.setStageByName("active1");
					gold.NextStage = 2;
					CommonIncludes.getChildGameObject(gold.gameObject, "main_image").GetComponent<CImageHolder>().switchImageByRatio(0f);
					CommonIncludes.getChildGameObject(gold.gameObject, "gold_anim").GetComponent<ParticleSystem>().Play();
					gold.gameObject.GetComponent<Collider2D>().enabled = true;
				}
			}
		}
	}
}
