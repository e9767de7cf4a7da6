/*
 * Runs a timed strike on bridges. enableAltar starts a coroutine that marks each bridge at stage
 * index -1 with a copy of the hidden red indicator. It then shows the altar's exclamation for 3
 * seconds and drops a copy of the fireball child on each bridge for 1.2 seconds. Finally it
 * switches the bridges that are still unstaged to stage1, their broken sprite and the danger
 * state. Markers and fireballs live only in local lists and are destroyed at the end.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

namespace game
{
	public class BreakBridges : MonoBehaviour 
	{
		
		public void enableAltar()
		{
			this.StartCoroutine(breakBridges());
		}

		IEnumerator breakBridges()
		{
			List<GameObject> markers = new List<GameObject>();
			List<GameObject> fireballs = new List<GameObject>();
			GameObject indicator = CommonIncludes.getChildGameObject(this.gameObject, "indicator_red");

			GameObject fire = CommonIncludes.getChildGameObject(this.gameObject, "fireball");
			List<CUniversalObject> bridges = CLevelController.Instance.objects_list.FindAll(obj => (obj.Name == "bridge" && obj.config.current_stage == -1));
			foreach (var bridge in bridges)
			{
				GameObject marker = GameObject.Instantiate(indicator);
				marker.SetActive(true);
				marker.GetComponentInChildren<Animator>().SetTrigger("enable");
				// The marker sits one unit lower on z than the bridge it marks.
				marker.transform.position = bridge.transform.position - new Vector3(0f, 0f, 1f);
				markers.Add(marker);

				GameObject fireball = GameObject.Instantiate(fire);
				// Fireballs start inactive so they stay hidden through the 3-second warning.
				fireball.SetActive(false);
				fireball.transform.position = bridge.transform.position;
				fireballs.Add(fireball);
			}

			this.gameObject.GetComponent<Exclamation>().activate(true);
			yield return new WaitForSeconds(3f);
			this.gameObject.GetComponent<Exclamation>().activate(false);

			foreach(var fireball in fireballs)
			{
				fireball.SetActive(true);
				CommonIncludes.getChildGameObject(fireball, "fire").GetComponent<Animator>().Play("fall");
			}

			yield return new WaitForSeconds(1.2f);
			foreach (var bridge in bridges)
			{
				// This is checked again after the 4.2-second wait, so a bridge whose stage was set
				// in the meantime is left untouched.
				if (bridge.config.getCurrentStage() == null)
				{
					bridge.config.setStageByName("stage1");
					var broken = CommonIncludes.getChildGameObject(bridge.gameObject, "broken").GetComponent<SpriteRenderer>();
					broken.enabled = true;
					var full = CommonIncludes.getChildGameObject(bridge.gameObject, "full").GetComponent<SpriteRenderer>();
					full.enabled = false;
					bridge.setCurentDanger(true);
				}
			}

			foreach (var marker in markers)
			{
				GameObject.Destroy(marker);
			}
			markers.Clear();

			foreach (var fireball in fireballs)
			{
				GameObject.Destroy(fireball);
			}
			fireballs.Clear();
		}
	}
}
