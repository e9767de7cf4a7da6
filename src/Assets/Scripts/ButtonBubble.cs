/*
 * Shows the level's shared bubble for one UI element and hides it again, placing the bubble at the
 * offset object's position. It tracks whether the bubble is currently shown, so that a title
 * change redraws it at once and a right mouse click while it is shown fires right_click.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace game
{
	public class ButtonBubble : MonoBehaviour
	{

		[SerializeField]
		private string title;

		[SerializeField]
		private GameObject offset;

		private bool button_highlighted= false;

		public UnityEvent right_click;

		public string Title{
			get{
				return title;
			}
			set{
				title = value;
				if (button_highlighted)
					showBubble();
			}
		}

		/// <summary>
		/// Shows the given text without storing it, so the next showBubble() call goes back to
		/// title.
		/// </summary>
		public string WeakTitle{
			get{
				return title;
			}
			set{
				if (button_highlighted)
					showBubble(value);
			}
		}

		// Use this for initialization
		void Start ()
		{
			// Falls back to this object so that showBubble always has a position to anchor to.
			if (offset == null) {
				offset = gameObject;
			}
		}


		public void showBubble() {
			showBubble(title);
		}

		void showBubble(string s) {
			// A time offset of 0 makes CBubble place the bubble on screen on its next Update.
			CLevelController.Instance.Bubble.ShowBubble(new BubbleInfo(s,offset.transform.position),0);
			button_highlighted = true;
		}

		public void hideBibble()
		{
			CLevelController.Instance.Bubble.hideBubble ();
			button_highlighted = false;
		}

		void Update()
		{
			if( Input.GetMouseButtonDown(1) && button_highlighted && right_click !=null)
				right_click.Invoke();
		}
		

		
	}

}
