/*
 * On Awake, activates the first child, if there is one, and every object in individual_entries.
 */
using System.Collections.Generic;
using UnityEngine;

namespace game
{
	public class Tutorial : MonoBehaviour {

		public List<GameObject> individual_entries;

	

		void Awake ()
		{
			if (transform.childCount > 0) {
				transform.GetChild(0).gameObject.SetActive(true);
			}

			individual_entries.ForEach(e=>e.SetActive(true));


		}
	}

}
