/*
 * Silences altars. Enabling shows red markers over every object whose name contains _altar, turns
 * off their 2D colliders, moves their indicator child out to z 200 and raises the exclamation;
 * disabling reverses each step.
 */
using UnityEngine;
using System.Collections.Generic;

namespace game
{
	public class MagicSilence : MonoBehaviour
	{	
		List<GameObject> markers = new List<GameObject>();	

		public MagicSilence() {}

		public void enableAltar(bool b)
		{
			List<CUniversalObject> altars = CLevelController.Instance.objects_list.FindAll(obj => obj.Name.Contains("_altar"));

			// Markers are built only on the first call, for the altars found at that time, and are
			// reused afterwards.
			if(markers.Count == 0)
			{
				GameObject indicator = CommonIncludes.getChildGameObject(this.gameObject, "indicator_red");
			
				foreach(var altar in altars)
				{
					GameObject marker = GameObject.Instantiate(indicator);
					marker.transform.position = altar.transform.position - new Vector3(0f, 0f, 1f);
					markers.Add(marker);
				}
			}

			markers.ForEach((m) => m.SetActive(b));
			// includeInactive is needed because the markers have just been deactivated when b is
			// false.
			markers.ForEach((m) => m.GetComponentInChildren<Animator>(true).SetTrigger(b?"enable":"disable"));

			altars.ForEach((a) => 
						{
							a.gameObject.GetComponent<Collider2D>().enabled = !b;
							CommonIncludes.getChildGameObject(a.gameObject, "indicator").transform.localPosition = new Vector3(0f, 0f, b?200f:-0.78f);
						});
						
			this.gameObject.GetComponent<Exclamation>().activate(b);
		}
	}
}
