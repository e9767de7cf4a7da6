/*
 * Breaks every "dam_stone" object that has not reached stage -1. The public entry point collects
 * the stones, and a coroutine runs the break in timed phases. First it disables each stone's
 * collider, starts a 4-second image auto-update and places a copy of the "destruct_dust" child at
 * the stone. After 4 seconds every stone advances a stage, and 2 seconds later the dust copies are
 * destroyed.
 */
namespace game
{
	using System.Collections;
	using System.Collections.Generic;
    using UnityEngine;

	public class BreakAllStone : MonoBehaviour
	{
		public void breakAllStone()
		{
			List<CUniversalObject> stones = CLevelController.Instance.getUniObjects("dam_stone", false);
			// Stones whose config stage is -1 are dropped, so they get no dust cloud and no
			// GoToNextStage call.
			stones.RemoveAll((s) => s.config.current_stage == -1);
			StartCoroutine(breakAnimation(stones));
		}
		IEnumerator breakAnimation(List<CUniversalObject> stones)
		{
			float time = 4.0f;
			List<GameObject> dust_clouds = new List<GameObject>();
			// The template is this object's child "destruct_dust"; each clone is activated
			// explicitly, so the template itself may stay inactive.
			GameObject dust_prefab = CommonIncludes.getChildGameObject(gameObject, "destruct_dust");
			foreach (CUniversalObject s in stones)
			{
				s.GetComponent<Collider2D>().enabled = false;
				s.transform.Find("main_image").GetComponent<CImageHolder>().autoUpdate(time);
				GameObject current_dust_cloud = GameObject.Instantiate(dust_prefab);
				current_dust_cloud.SetActive(true);
				// The cloud sits one unit lower in z than its stone, keeping the same x and y.
				current_dust_cloud.transform.position = s.transform.position - new Vector3(0, 0, 1);
				dust_clouds.Add(current_dust_cloud);
			}
			// This waits for the same duration that was passed to autoUpdate, so the stages change
			// when the image animation ends.
			yield return new WaitForSeconds(time);
			foreach (CUniversalObject s in stones)
			{
				s.GoToNextStage();
			}
			yield return new WaitForSeconds(2);
			foreach (GameObject cloud in dust_clouds)
			{
				GameObject.Destroy(cloud);
			}
			dust_clouds.Clear();
		}
	}
}
