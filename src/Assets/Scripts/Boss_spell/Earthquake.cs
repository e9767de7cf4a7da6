/*
 * Marks every level object carrying a YankeeBuilding with a red indicator and shows the altar's
 * exclamation for 5 seconds. It then clears each building's workers and breaks the building
 * through UpgradeBuilding, and destroys the markers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace game
{
	public class Earthquake : MonoBehaviour 
	{
		public Earthquake() {}

		public void enableAltar()
		{
			this.StartCoroutine(breakBuildings());
		}

		IEnumerator breakBuildings()
		{
			List<GameObject> markers = new List<GameObject>();
			GameObject indicator = CommonIncludes.getChildGameObject(this.gameObject, "indicator_red");

			// The predicate relies on Unity's implicit Component-to-bool test, so it keeps only
			// objects that have a YankeeBuilding.
			List<CUniversalObject> buildings = CLevelController.Instance.objects_list.FindAll(obj => (obj.GetComponent<YankeeBuilding>()));
			foreach (var building in buildings)
			{
				GameObject marker = GameObject.Instantiate(indicator);
				marker.SetActive(true);
				marker.GetComponentInChildren<Animator>().SetTrigger("enable");
				marker.transform.position = building.transform.position - new Vector3(0f, 0f, 1f);
				markers.Add(marker);
			}

			this.gameObject.GetComponent<Exclamation>().activate(true);
			yield return new WaitForSeconds(5f);
			this.gameObject.GetComponent<Exclamation>().activate(false);

			foreach (var building in buildings)
			{
				// Workers are released before breakBuilding runs on the same building.
				building.gameObject.GetComponent<YankeeBuilding>().resetAllWorkers();
				building.gameObject.GetComponent<UpgradeBuilding>().breakBuilding();
			}

			foreach (var marker in markers)
			{
				GameObject.Destroy(marker);
			}
			markers.Clear();
		}
	}
}
