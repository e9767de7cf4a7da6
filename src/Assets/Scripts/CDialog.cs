/*
 * Runs a click-through dialog of localized lines keyed strings_key plus 1, 2, 3 and so on,
 * alternating between the left and right speech bubbles and changing the speaker portraits. While
 * the panel is open, the game is paused through timeScale 0 and game_pause. The dialog ends when
 * getTextByKey returns the key unchanged; hidePanel then unpauses in the gameplay scene and
 * invokes end_events. In the gameplay scene, the sprites, key and first side come from
 * CLevelConfig. showEndLevelDialog plays the end key once, continuing the sprite sequence.
 */
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using UnityEngine;

namespace game
{

	public class CDialog : MonoBehaviour
	{
		public GameObject dialog_panel;

		public Image pers_left,pers_right;

		public GameObject bubble_left,bubble_right;

		Vector2 left_pers_pos,right_pers_pos;

		public Sprite[] persSprites;
		public string strings_key;
		public UnityEvent end_events;
		/// <summary>
		/// Stays 0 before the first line, then holds the 1-based number of the line last shown.
		/// </summary>
		int current_string = 0;

		Text text_left, text_right;

		Color darkTextColor;

		public int maxLength = 150;

		bool notAllText = false;

		string textPart;

		public bool game_play_scene = true;

		/// <summary>
		/// Shifts the sprite index so that the end dialog continues after the sprites the opening
		/// dialog used.
		/// </summary>
		int pers_sprite_offset = 0;

		bool end_dialog_complete = false;

		bool is_left_first = true;


		/// <summary>
		/// Horizontal nudges for specific portrait sprites, added on the right side and subtracted
		/// on the left.
		/// </summary>
		float raven_x_offset = -47;
		float melehan_x_offset = -25;

		Vector3 imageBigSize = new Vector3(1.05f, 1.05f, 1.05f);

		// Use this for initialization
		void Start()
		{

			if (game_play_scene) {
				// Without a level config, no dialog runs: time and game play resume, and
				// end_events is not fired.
				if (!CLevelConfig.Instance) {
					Time.timeScale = 1;
					StartCoroutine(setWorkersVisible (true));
					CLevelController.Instance.game_pause = false;
					return;
				}
				persSprites = CLevelConfig.Instance.DialogSprites;
				strings_key = CLevelConfig.Instance.dialog_key;
				is_left_first = CLevelConfig.Instance.dialog_left_first;

				StartCoroutine(setWorkersVisible (false));
				CLevelController.Instance.game_pause = true;
			}
			// Any missing input closes the panel at once, and that still fires end_events.
			if (TextReplaceController.instance == null || strings_key == string.Empty || persSprites.Length == 0) {
				hidePanel ();
				return;
			}

			dialog_panel.SetActive(true);
			Time.timeScale = 0;

			// A single sprite forces left-first, because there is no second portrait for the right
			// side.
			is_left_first |= persSprites.Length <= 1;
			
			pers_left.sprite = persSprites[is_left_first ? 0 : 1];
			left_pers_pos = pers_left.rectTransform.anchoredPosition;
			right_pers_pos = pers_right.rectTransform.anchoredPosition;
			if (persSprites.Length <= 1) {
				pers_right.gameObject.SetActive (false);
				CommonIncludes.getChildGameObject(dialog_panel, "circle_right").SetActive(false);
			}
			else {
				pers_right.sprite = persSprites[is_left_first ? 1 : 0];
				if(pers_right.sprite.name == "d_raven")
				{
					pers_right.rectTransform.anchoredPosition += new Vector2(raven_x_offset,0);
				}
				if(pers_left.sprite.name == "d_melehan")
				{
					pers_left.rectTransform.anchoredPosition += new Vector2(melehan_x_offset,0);
				}
				if(pers_right.sprite.name == "d_melehan")
				{
					pers_right.rectTransform.anchoredPosition += new Vector2(melehan_x_offset,0);
				}
				if(pers_right.sprite.name == "d_morgana_young")
				{
					pers_right.rectTransform.anchoredPosition += new Vector2(melehan_x_offset,0);
				}
				if(pers_right.sprite.name == "d_morgana_old")
				{
					pers_right.rectTransform.anchoredPosition += new Vector2(-10,3);
				}
			}

			text_left = bubble_left.GetComponentInChildren<Text>();
			text_right = bubble_right.GetComponentInChildren<Text>();
			
			// The side that should speak first is set inactive, because showNextString flips both
			// bubbles before writing.
			bubble_right.SetActive(is_left_first);
			bubble_left.SetActive(!is_left_first);
			
			showNextString();
		}

		IEnumerator setWorkersVisible(bool b)
		{
			yield return new WaitForEndOfFrame ();
		}

		/// <summary>
		/// Tries name plus "_name", and if no translation comes back, retries with the last
		/// underscore part removed; for example "hero_old" tries "hero_old_name", then "hero_name".
		/// </summary>
		string getNameByKey(string _name)
		{
			string postfix = "_name";
			Debug.Log(_name + postfix);
			string text = TextReplaceController.getTextByKey(_name + postfix);
			if (text != _name + postfix)
				return text;

			_name = _name.Substring(0, _name.LastIndexOf('_'));
			Debug.Log(_name + postfix);
			return TextReplaceController.getTextByKey(_name + postfix);
		}


		void Update()
		{
			if (dialog_panel.activeSelf == false)
				return;
			
			// Each release of the left mouse button advances the dialog.
			if (!Input.GetMouseButtonUp(0))
					return;
				
			if (notAllText)
				showNextStringPart();
			else
				showNextString();
			
		}

		void showNextString()
		{
			current_string++;

			string key = strings_key + current_string;
			string str = key;
			if (TextReplaceController.instance != null)
			{
				str = TextReplaceController.getTextByKey(key);
			}

			if (str == key)
			{
				hidePanel();
				return;
			}

			// The bubbles swap every line, so the speakers alternate.
			bool bubble_left_isActive = !bubble_right.activeSelf;

			bubble_left.SetActive(!bubble_left_isActive);
			bubble_right.SetActive(bubble_left_isActive);

			Text text = bubble_left_isActive ? text_right : text_left;

			text.text = str;
			if (current_string + pers_sprite_offset <= persSprites.Length) {
				Image temp_pers = bubble_left_isActive ? pers_right : pers_left;
				temp_pers.sprite = persSprites [current_string - 1+pers_sprite_offset];



				Vector2 offset_pos = bubble_left_isActive ? right_pers_pos : left_pers_pos;
				if(temp_pers.sprite.name == "d_raven")
				{
					offset_pos = bubble_left_isActive ? offset_pos + new Vector2(raven_x_offset,0) : offset_pos - new Vector2(raven_x_offset,0);
				}
				if(temp_pers.sprite.name == "d_melehan" || temp_pers.sprite.name == "d_morgana_young")
				{
					offset_pos = bubble_left_isActive ? offset_pos + new Vector2(melehan_x_offset,0) : offset_pos - new Vector2(melehan_x_offset,0);
				}
				if(temp_pers.sprite.name == "d_morgana_old")
				{
					offset_pos = bubble_left_isActive ? offset_pos + new Vector2(-10,3) : offset_pos - new Vector2(-10,3);
				}

				temp_pers.rectTransform.anchoredPosition = offset_pos;
			}
			
			// A line of "-" is passed over at once; the sides flip twice, so the same side speaks
			// again.
			if (str == "-")
				showNextString();

		}

		/// <summary>
		/// Cuts text longer than maxLength at the last '.', '!', '?' or ';' at or before maxLength
		/// and keeps that mark; failing that, at the last comma; failing that, at the last space
		/// with "...". The rest goes into textPart. Example: with maxLength 10, "Hello. World
		/// again" returns "Hello." and stores " World again".
		/// </summary>
		string TextCuter(string text)
		{
			notAllText = text.Length > maxLength;
			if (!notAllText)
				return text;
			
			string symbol;
			int lastPeriodPos = text.LastIndexOfAny(new char[] {'.',
				'!', '?', ';'}, maxLength);
			if (lastPeriodPos < 0) {
				lastPeriodPos = text.LastIndexOf(',', maxLength);

				if (lastPeriodPos < 0)
				{
					lastPeriodPos = text.LastIndexOf(' ', maxLength);
					symbol = "...";
				}
				else
					symbol = ",";
				
			} else {
				symbol = text[lastPeriodPos].ToString();
			}

			textPart = text.Remove(0, lastPeriodPos+1);
			
			
			
			return text.Substring(0, lastPeriodPos) + symbol;
		}
		
		void showNextStringPart()
		{
			string text = TextCuter(textPart);
			// Both bubbles get the chunk, and only the active one is visible.
			text_left.text = text;
			text_right.text = text;
		}
		
		void hidePanel()
		{
			if (game_play_scene) {
				StartCoroutine(setWorkersVisible (true));
				CLevelController.Instance.game_pause = false;
				Time.timeScale = 1;
			}
			dialog_panel.SetActive(false);
			
			end_events.Invoke();
		}

		/// <summary>
		/// Scales the image from 0 to 1 over _timer seconds of Time.deltaTime.
		/// </summary>
		IEnumerator showBubble(float _timer, Image _bubble)
		{
			float elapsed_time = 0;

			while (elapsed_time < _timer)
			{
				elapsed_time += Time.deltaTime;
				_bubble.rectTransform.localScale = Vector3.Lerp(new Vector3(0, 0, 1), new Vector3(1, 1, 1), elapsed_time / _timer);
				yield return new WaitForEndOfFrame();
			}
		}

		/// <summary>
		/// Runs at most once and needs a non-empty end key.
		/// </summary>
		public void showEndLevelDialog()
		{
			if (CLevelConfig.Instance.end_dialog_key == string.Empty || end_dialog_complete)
				return;

			strings_key = CLevelConfig.Instance.end_dialog_key;
			bubble_right.SetActive(is_left_first);
			bubble_left.SetActive(!is_left_first);
			if (current_string < persSprites.Length) {
				pers_right.sprite = persSprites [current_string];
				if (pers_right.sprite.name == "d_raven") {
					pers_right.rectTransform.anchoredPosition = right_pers_pos + new Vector2 (raven_x_offset, 0);
				} else if (pers_right.sprite.name == "d_melehan" || pers_right.sprite.name == "d_morgana_young") {
					pers_right.rectTransform.anchoredPosition = right_pers_pos + new Vector2 (melehan_x_offset, 0);
				}
			}

			CLevelController.Instance.game_pause = true;

			dialog_panel.SetActive (true);

			Time.timeScale = 0;
			
			end_dialog_complete = true;
			pers_sprite_offset += current_string - 1;
			current_string = 0;
				
			showNextString ();


		}



			
	}

}
