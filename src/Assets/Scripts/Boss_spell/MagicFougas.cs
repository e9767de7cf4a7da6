/*
 * Marks every object named tower with a red indicator and shows the altar's exclamation for 5
 * seconds. It then breaks each tower through UpgradeBuilding, disables its Tower component and
 * destroys the markers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

namespace game
{
	public class MagicFougas : MonoBehaviour {

		public MagicFougas() {}

		public void enableAltar()
		{
			this.StartCoroutine(breakTowers());
		}

		IEnumerator breakTowers()
		{
			List<GameObject> markers = new List<GameObject>();
			GameObject indicator = CommonIncludes.getChildGameObject(this.gameObject, "indicator_red");

			// The tower list is taken once at the start, so towers added during the 5-second wait
			// are not broken.
			List<CUniversalObject> towers = CLevelController.Instance.objects_list.FindAll(obj => (obj.Name == "tower"));
			foreach (var tower in towers)
			{
				GameObject marker = GameObject.Instantiate(indicator);
				marker.SetActive(true);
				marker.GetComponentInChildren<Animator>().SetTrigger("enable");
				marker.transform.position = tower.transform.position - new Vector3(0f, 0f, 1f);
				markers.Add(marker);
			}

			this.gameObject.GetComponent<Exclamation>().activate(true);
			yield return new WaitForSeconds(5f);
			this.gameObject.GetComponent<Exclamation>().activate(false);

			foreach (var tower in towers)
			{
				tower.gameObject.GetComponent<UpgradeBuilding>().breakBuilding();
				tower.gameObject.GetComponent<Tower>().enable(false);
			}

			foreach (var marker in markers)
			{
				GameObject.Destroy(marker);
			}
			markers.Clear();
		}
	}
}
