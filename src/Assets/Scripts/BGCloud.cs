/*
 * Loops a UI element across its parent, from just beyond the left edge to just beyond the right,
 * taking fly_time seconds per pass; the sizes are read once in Start.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace game {
	/**
	 * Класс для управления анимацией облаков на заднем плане
	 **/
	public class BGCloud : MonoBehaviour {

		public float fly_time = 10.0f;

		private Vector2 from_pos;
		private Vector2 to_pos;
		private Vector2 start_pos;
		private Vector2 current_pos;
		private RectTransform rect_t;

	    // Use this for initialization
	    private void Start() {
			rect_t = GetComponent<RectTransform>();
			RectTransform parent_rect = transform.parent.GetComponent<RectTransform>();
			start_pos = rect_t.anchoredPosition;
			current_pos = start_pos;
			from_pos = new Vector2(-parent_rect.rect.width/2.0f - rect_t.rect.width/2.0f, start_pos.y);
			to_pos = new Vector2(parent_rect.rect.width/2.0f + rect_t.rect.width/2.0f, start_pos.y);
			StartCoroutine(fly());
		}

		private IEnumerator fly () {
			// This is the fraction of the pass already covered at the placed x. For example, a
			// parent 800 wide and a cloud 200 wide give from -500 and to 500, so x = 0 gives 0.5
			// and the first pass starts 5 s into a 10 s flight.
			float start_ratio = Mathf.Abs((from_pos.x - start_pos.x) / (to_pos.x - from_pos.x));
			float elapsed_time = fly_time * start_ratio;
			while (true) {

				while (elapsed_time < fly_time) {
					elapsed_time += Time.deltaTime;
					rect_t.anchoredPosition = Vector2.Lerp(from_pos, to_pos, elapsed_time/fly_time);
					yield return new WaitForEndOfFrame();
				}
				elapsed_time = 0.0f;
			}
		}
	}
}
