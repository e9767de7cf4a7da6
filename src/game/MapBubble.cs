/*
 * Drives a popup on the level map that shows a level's saved results beside the pressed button.
 * The constructor finds each child widget by name once and fills the fixed labels with localized
 * text; the property setters only format numbers into those widgets. show chooses a normal level
 * layout, a mini-game layout for levels above 100, or a plain text layout. It toggles widget
 * groups and reads the stats from the profile, then setPosition anchors the bubble at the button
 * and picks a pivot that keeps it on screen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace game{
	internal class MapBubble
	{
		//-----------------
		//public properties
		public int LevelNumber {
			// Levels 1–50 print as they are; higher numbers wrap into 1–50 with an " (A)" suffix,
			// e.g. 73 gives "23 (A)" and 100 gives "50 (A)".
			set{
				if(value<=50)
					level_number.text = value.ToString();
				else
					level_number.text = ((value-1)%50+1).ToString()+" (A)";
			}
		}
		public int CompleteCount {set{complete_count.text = value.ToString();}}
		/// <summary>
		/// Values are seconds, shown as minutes and two-digit seconds, e.g. 125 gives "2:05".
		/// </summary>
		public int LastTime {set{last_time.text = string.Format("{0}:{1:00}",value/60,value%60);}}
		public int BestTime {
			set{
				best_time.text = string.Format("{0}:{1:00}",value/60,value%60);
			}
		}
		public int LastScore {set{last_score.text = value.ToString();}}
		public int BestScore {set{best_score.text = value.ToString();}}
		public int Bats {set{bats_count.text = value.ToString();}}
		public int Bags {set{bags_count.text = value.ToString();}}
		/// <summary>
		/// Shown out of three, e.g. 2 gives "2 / 3".
		/// </summary>
		public int Horses {set{horses_count.text = value.ToString()+" / 3";}}

		public MapBubble(GameObject _body, GameObject _map, GameObject _canvas){

			body = _body;
			main_canvas = _canvas;
			bubbleRectTransform = body.GetComponent<RectTransform>();
			mapRectTransform = _map.GetComponent<RectTransform>();
			// Half the canvas size is captured once here and used by setPosition as the screen
			// edges, so a later canvas resize is not seen.
			halfInterfaceSize = main_canvas.GetComponent<RectTransform>().sizeDelta/2f;

			level_info_holder = body.getChildGameObject("holder");
			simple_holder = body.getChildGameObject("simple_holder");

			// Fixed labels come from the localized text with the "#p" placeholder removed.
			body.getChildGameObject("level_text").GetComponent<Text>().text = TextReplaceController.getTextByKey("Level").Replace("#p", string.Empty);
			level_number = body.getChildGameObject("level_number").GetComponent<Text>();
			puzzle = body.getChildGameObject("puzzle");
			puzzle_ok = puzzle.getChildGameObject("ok");
			complete_count = body.getChildGameObject("complete_count").GetComponent<Text>();
			// The completion text is split around "#p" so the count sits between a prefix and a
			// postfix; a missing part leaves that label empty.
			string[] complete_txt = TextReplaceController.getTextByKey("Complete_count").Split(new []{"#p"},StringSplitOptions.RemoveEmptyEntries);
			body.getChildGameObject("complete_prefix").GetComponent<Text>().text = complete_txt.Length > 0 ? complete_txt[0] : string.Empty;
			body.getChildGameObject("complete_postfix").GetComponent<Text>().text = complete_txt.Length > 1 ? complete_txt[1] : string.Empty;
			body.getChildGameObject("time_text").GetComponent<Text>().text = TextReplaceController.getTextByKey("Time").Replace("#p", string.Empty);
			last_time = body.getChildGameObject("time_value").GetComponent<Text>();
			body.getChildGameObject("total_text").GetComponent<Text>().text = TextReplaceController.getTextByKey("Score").Replace("#p", string.Empty);
			last_score = body.getChildGameObject("total_value").GetComponent<Text>();
			body.getChildGameObject("best_time_text").GetComponent<Text>().text = TextReplaceController.getTextByKey("Best_time").Replace("#p", string.Empty);
			best_time = body.getChildGameObject("best_time_value").GetComponent<Text>();
			body.getChildGameObject("best_total_text").GetComponent<Text>().text = TextReplaceController.getTextByKey("Best_score").Replace("#p", string.Empty);
			best_score = body.getChildGameObject("best_total_value").GetComponent<Text>();

			first_time_text = body.getChildGameObject("first_time_text");

			simple_text = body.getChildGameObject("simple_text");

			level_number_holder = body.getChildGameObject("level_holder");
			// The three groups built below share complete_holder and best_total_holder, so callers
			// must hide the unused groups before showing the chosen one, or the shared holders end
			// up hidden.
			full_info = new List<GameObject>();
			full_info.Add(body.getChildGameObject("complete_holder"));
			full_info.Add(body.getChildGameObject("last_time_holder"));
			full_info.Add(body.getChildGameObject("best_time_holder"));
			full_info.Add(body.getChildGameObject("best_total_holder"));

			mini_game_name = body.getChildGameObject("mini_game_name").GetComponent<Text>();
			mini_best_title = body.getChildGameObject("mini_best_title").GetComponent<Text>();
			body.getChildGameObject("bats_text").GetComponent<Text>().text = TextReplaceController.getTextByKey("Best_frog").Replace("#p", string.Empty);
			bats_count = body.getChildGameObject("bats_value").GetComponent<Text>();
			body.getChildGameObject("horses_text").GetComponent<Text>().text = TextReplaceController.getTextByKey("TorWiner").Replace("#p", string.Empty);
			horses_count = body.getChildGameObject("horses_value").GetComponent<Text>();
			mini_shoting_info = new List<GameObject>();
			mini_shoting_info.Add(mini_game_name.gameObject);
			mini_shoting_info.Add(body.getChildGameObject("complete_holder"));
			mini_shoting_info.Add(mini_best_title.gameObject);
			mini_shoting_info.Add(body.getChildGameObject("bats_holder"));
			mini_shoting_info.Add(body.getChildGameObject("best_total_holder"));
			mini_tournament_info = new List<GameObject>();
			mini_tournament_info.Add(mini_game_name.gameObject);
			mini_tournament_info.Add(body.getChildGameObject("complete_holder"));
			mini_tournament_info.Add(mini_best_title.gameObject);
			mini_tournament_info.Add(body.getChildGameObject("horses_holder"));
			mini_tournament_info.Add(body.getChildGameObject("best_total_holder"));
		}

		private GameObject body;
		private List<GameObject> full_info;
		private GameObject first_time_text;
		private GameObject simple_text;
		private GameObject main_canvas;
		private RectTransform bubbleRectTransform;
		private RectTransform mapRectTransform;
		private Vector2 halfInterfaceSize;

		Text level_number;
		GameObject puzzle;
		GameObject puzzle_ok;
		Text complete_count;
		Text last_time;
		Text best_time;
		Text last_score;
		Text best_score;
		Text mini_game_name;
		Text mini_best_title;
		Text bats_count;
		Text bags_count;
		Text horses_count;
		List<GameObject> mini_shoting_info;
		List<GameObject> mini_tournament_info;
		GameObject level_number_holder;
		GameObject level_info_holder;
		GameObject simple_holder;

		public void show(int level, Button _button){
			// Level numbers above 100 are mini-games and use their own layout.
			if(level>100){
				showMiniGame(level, _button);
				return;
			}

			level_number_holder.SetActive(true);
			level_info_holder.SetActive(true);
			simple_holder.SetActive(false);
			// Both mini-game groups are hidden first; the shared holders come back on through
			// full_info in the played branch below.
			mini_shoting_info.ForEach((GameObject f)=>{f.SetActive(false);});
			mini_tournament_info.ForEach((GameObject f)=>{f.SetActive(false);});

			body.SetActive(true);

			LevelNumber = level;

			MapButtonConfig butConf = _button.GetComponent<MapButtonConfig>();
			// Puzzle state is NONE when the button has no puzzle part, otherwise FOUND if the
			// saved puzzle_part value is non-zero, else NOT_FOUND.
			int pp = CProfileManager.getProperty("puzzle_part"+level);
			PuzzleStatus ps = butConf.HasPuzzlePart ? pp == 0 ? PuzzleStatus.NOT_FOUND : PuzzleStatus.FOUND : PuzzleStatus.NONE;
			showPuzzle(ps);

			// A medal value of zero or less means the level was never finished, so stats are
			// hidden and the first-time text is shown instead.
			if(CProfileManager.getProperty("level"+level+"_medal")<=0){
				full_info.ForEach((GameObject f)=>{f.SetActive(false);});
				first_time_text.SetActive(true);
				setPosition(_button);
				return;
			}else{
				CompleteCount = CProfileManager.getProperty("level"+level+"_complete_count");
				LastTime = CProfileManager.getProperty("level"+level+"_last_time");
				BestTime = CProfileManager.getProperty("level"+level+"_best_time");
				LastScore = CProfileManager.getProperty("level"+level+"_last_total");
				BestScore = CProfileManager.getProperty("level"+level+"_best_total");

				full_info.ForEach((GameObject f)=>{f.SetActive(true);});
				first_time_text.SetActive(false);
				mini_game_name.gameObject.SetActive(false);
				setPosition(_button);
			}
			
			
		}

		/// <summary>
		/// The puzzle icon shows for FOUND and NOT_FOUND, its check mark only for FOUND.
		/// </summary>
		void showPuzzle(PuzzleStatus puzzle_status){
			puzzle.SetActive(puzzle_status != PuzzleStatus.NONE);
			puzzle_ok.SetActive(puzzle_status == PuzzleStatus.FOUND);
		}

		/// <summary>
		/// Switches to the simple holder and hides the level info holder without resetting the stat
		/// groups inside it.
		/// </summary>
		public void show(string str, Button _button){

			simple_holder.SetActive(true);
			level_info_holder.SetActive(false);

			body.SetActive(true);

			simple_text.GetComponent<Text>().text = str;
			simple_text.SetActive(true);

			setPosition(_button);
		}

		void showMiniGame(int level, Button _button){
			simple_holder.SetActive(false);
			level_info_holder.SetActive(true);
			level_number_holder.SetActive(false);
			MapButtonConfig butConf = _button.GetComponent<MapButtonConfig>();
			// A best total of zero counts as never played, so every stat group is hidden.
			if(CProfileManager.getProperty("level"+level+"_best_total")==0){
				full_info.ForEach((GameObject f)=>{f.SetActive(false);});
				mini_shoting_info.ForEach((GameObject f)=>{f.SetActive(false);});
				mini_tournament_info.ForEach((GameObject f)=>{f.SetActive(false);});
				first_time_text.SetActive(true);
			}else{
				first_time_text.SetActive(false);
				// For each mini-game type the two other groups are hidden before the chosen one is
				// shown, so the shared holders stay visible.
				if(butConf.MiniGameType == MINIGAME_TYPE.MiniGame_Icons){
					mini_tournament_info.ForEach((GameObject f)=>{f.SetActive(false);});
					mini_shoting_info.ForEach((GameObject f)=>{f.SetActive(false);});

					full_info.ForEach((GameObject f)=>{f.SetActive(true);});

					CompleteCount = CProfileManager.getProperty("level"+level+"_complete_count");
					LastTime = CProfileManager.getProperty("level"+level+"_last_time");
					BestTime = CProfileManager.getProperty("level"+level+"_best_time");
					LastScore = CProfileManager.getProperty("level"+level+"_last_total");
					BestScore = CProfileManager.getProperty("level"+level+"_best_total");
				}
				else if(butConf.MiniGameType == MINIGAME_TYPE.MiniGame_Shooting){
					mini_tournament_info.ForEach((GameObject f)=>{f.SetActive(false);});
					full_info.ForEach((GameObject f)=>{f.SetActive(false);});

					mini_shoting_info.ForEach((GameObject f)=>{f.SetActive(true);});

					CompleteCount = CProfileManager.getProperty("level"+level+"_complete_count");
					Bats = CProfileManager.getProperty("level"+level+"_best_bat");
					BestScore = CProfileManager.getProperty("level"+level+"_best_total");
				}
				else if(butConf.MiniGameType == MINIGAME_TYPE.MiniGame_Tournament){
					full_info.ForEach((GameObject f)=>{f.SetActive(false);});
					mini_shoting_info.ForEach((GameObject f)=>{f.SetActive(false);});

					mini_tournament_info.ForEach((GameObject f)=>{f.SetActive(true);});

					CompleteCount = CProfileManager.getProperty("level"+level+"_complete_count");
					Horses = CProfileManager.getProperty("level"+level+"_best_horses");
					BestScore = CProfileManager.getProperty("level"+level+"_best_total");
				}
			}
			// The enum member's name is the text key; the name is shown even on first play.
			mini_game_name.text = TextReplaceController.getTextByKey(butConf.MiniGameType.ToString());
			mini_game_name.gameObject.SetActive(true);
			body.SetActive(true);

			setPosition(_button);
		}

		/// <summary>
		/// Moves the bubble to the button's world position, then works in anchored units: mapX and
		/// mapY are added to the bubble's position before it is compared with half the canvas size.
		/// </summary>
		private void setPosition(Button _button){

			Vector3 pos = _button.transform.position;
			Rect buttonRect = _button.GetComponent<RectTransform>().rect;

			bubbleRectTransform.position = pos;
			Vector2 bubblePos = bubbleRectTransform.anchoredPosition;
			float mapY = mapRectTransform.anchoredPosition.y - mapRectTransform.rect.height/2 + buttonRect.height/2 + 50f;
			float mapX = mapRectTransform.anchoredPosition.x + mapRectTransform.rect.width/2;

			Vector2 pivot = new Vector2(0f,0f);

			// If the bubble's top would reach the top edge, pivot y 1.13 hangs it below the
			// button, shifted down half the button height; otherwise pivot y 0.1 sets it above,
			// shifted up.
			if(bubblePos.y + mapY + bubbleRectTransform.rect.height >= halfInterfaceSize.y){
				pivot += new Vector2(0f,1.13f);
				bubblePos += new Vector2(0f, -buttonRect.height/2);
			}else{			
				pivot += new Vector2(0f,0.1f);
				bubblePos += new Vector2(0f, buttonRect.height/2);
			}
			// The test assumes a centred bubble plus a 25-unit margin: with half canvas width 400,
			// bubble width 200 and bubblePos.x + mapX = 320, 320 + 100 + 25 = 445 ≥ 400, so pivot
			// x 1 grows it leftwards. Past the left edge pivot x stays 0 and it grows rightwards;
			// otherwise 0.5 centres it.
			if(bubblePos.x + mapX + bubbleRectTransform.rect.width/2 + 25f >= halfInterfaceSize.x){
				pivot += new Vector2(1f,0f);
			}
			else if(bubblePos.x + mapX - bubbleRectTransform.rect.width/2 - 25f <= -halfInterfaceSize.x){
				pivot += new Vector2(0f,0f);
			}
			else{
				pivot += new Vector2(0.5f,0f);
			}			
			
			bubbleRectTransform.pivot = pivot;
			bubbleRectTransform.anchoredPosition = bubblePos;
			
		}
		
		/// <summary>
		/// Only deactivates the body; widget states stay as they are until the next show.
		/// </summary>
		public void hide(){
			body.SetActive(false);
		}
	}
}
