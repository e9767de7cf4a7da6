/*
 * Shows the end-of-level results panel and records the run in the player profile. show() reads
 * elapsed time, collected resources, buildings built and the medal from the level singletons, then
 * computes the score and starts the counting animation. It then writes the medal, completion
 * count, times and totals under per-level profile keys and saves the profile.
 * continueButtonPress() chooses the next scene using the bonus flag that show() sets, so show()
 * has to run first.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;

namespace game
{
    public class CLevelResult: MonoBehaviour
    {
        public Text title;
        public Text total_text;
        public Text time_text;
        public Text resources_text;
        public Text buildings_text;
        public List<Image> medals;


        private Tip tip;
        /// <summary>
        /// Set by show() to five points per collected resource unit, plus 10000 for gold or 3000
        /// for silver.
        /// </summary>
        public int total_points {get; private set;}
        /// <summary>
        /// Total this level had stored before this run, read just before it is overwritten.
        /// </summary>
        public int last_total_points {get; private set;}
        /// <summary>
        /// Best time stored before this run; a value of 0 means none was recorded.
        /// </summary>
        public int last_best_time {get; private set;}
        private bool show_bonus_scene;

        void Awake()
        {
        }

        public void show()
        {
            gameObject.SetActive(true);

            // Whole minutes and zero-padded seconds, so 125.7 s is shown as 2:05.
            string playtime = string.Format("{0}:{1:00}", (int)CLevelTiming.Instance.game_main_timer / 60, (int)CLevelTiming.Instance.game_main_timer % 60);
            time_text.text = TextReplaceController.getTextWithParameter<string>("Time", playtime);
            resources_text.text = TextReplaceController.getTextWithParameter<int>("Resources_Collected", CLevelController.Instance.all_level_resource.summaryValues());
            buildings_text.text = TextReplaceController.getTextWithParameter<int>("Buildings_Constructed", CLevelController.Instance.buildings_built);

            total_points = CLevelController.Instance.all_level_resource.summaryValues() * 5;
            // Example: 40 resource units with a gold medal give 40 * 5 + 10000 = 10200 points;
            // bronze adds nothing.
            switch (CLevelTiming.Instance.medal)
            {
            case 3:
                medals.Find((m) => m.name.Contains("gold")).enabled = true;
                total_points += 10000;
                break;
            case 2:
                medals.Find((m) => m.name.Contains("silver")).enabled = true;
                total_points += 3000;
                break;
            case 1:
                medals.Find((m) => m.name.Contains("bronze")).enabled = true;
                break;
            default:
                break;
            }

            StartCoroutine(showTotalScore(total_points));

            // сохраниение результатов
			int level_num = GameController.Current_level_number;
			int level_medal = CProfileManager.getProperty("level" + level_num + "_medal");
			if (CLevelTiming.Instance.medal > level_medal)
			    CProfileManager.setProperty("level" + level_num + "_medal", CLevelTiming.Instance.medal);

            // If the stored medal for the next level is 0, it becomes -1. A value that is already
            // set is left unchanged.
            int level_medal_next = CProfileManager.getProperty("level"+(level_num+1) + "_medal");
            if (level_medal_next == 0)
                CProfileManager.setProperty("level"+(level_num+1) + "_medal", -1);

            int level_count = CProfileManager.getProperty("level" + level_num + "_complete_count");
            CProfileManager.setProperty("level" + level_num + "_complete_count", level_count + 1);

            CProfileManager.setProperty("level" + level_num + "_last_time", (int)CLevelTiming.Instance.game_main_timer);
            last_best_time = CProfileManager.getProperty("level" + level_num + "_best_time");
            // A stored 0 counts as no best yet, so the first completion always records its time,
            // cut to whole seconds.
            if (last_best_time > CLevelTiming.Instance.game_main_timer || last_best_time == 0)
                CProfileManager.setProperty("level" + level_num + "_best_time", (int)CLevelTiming.Instance.game_main_timer);

            last_total_points = CProfileManager.getProperty("level" + level_num + "_last_total");
            CProfileManager.setProperty("level" + level_num + "_last_total", total_points);

            int best_total = CProfileManager.getProperty("level" + level_num + "_best_total");
            // The game-wide total grows only by the improvement. A previous best of 8000 and 10200
            // now adds 2200. When no best was stored, the whole score is added.
            if (best_total < total_points || best_total == 0) {
                CProfileManager.setProperty("level" + level_num + "_best_total", total_points);
                CProfileManager.setProperty("full_game_total", CProfileManager.getProperty("full_game_total")+Mathf.Abs(best_total - total_points));
            }

            // проверяем на окончательное достижение очка для показа бонуса
            int current_u_point = CProfileManager.getProperty("current_point_level");
            // The bonus scene is flagged once the game-wide total exceeds the threshold at index
            // current_point_level. The count check prevents reading past the end of the list.
            if (BonusScene.point_levels.Count > current_u_point && 
                CProfileManager.getProperty("full_game_total") > BonusScene.point_levels[current_u_point])
                show_bonus_scene = true;


            CInGameAwards.Instance.saveResults(this);
            // The profile is written once, after every property update above.
            CProfileManager.saveProfile();
        }

        public void continueButtonPress()
        {
            // A non-empty cartoon scene comes first, then the bonus scene, then the map.
            string cartoonScene = CartoonController.showCartoonScene(GameController.Current_level_number, false);
            if (cartoonScene != string.Empty)
                CSceneManager.Instance.moveToScene(cartoonScene, false);
            else if (show_bonus_scene) 
				CSceneManager.Instance.moveToScene("BonusScene", false);
	        else
		        CSceneManager.Instance.moveToScene("MapScene", false);
        }

        /// <summary>
        /// Counts the shown total up in 25 steps about 0.04 s apart. It then pulses the text to 1.1
        /// scale and back, taking 0.25 s each way.
        /// </summary>
        private IEnumerator showTotalScore(int total) 
        {
            int tmp_total = 0;
            float max_time = 1;
            float pause_count = 25;
            string total_str = TextReplaceController.getTextByKey("Total");
            float time_step = max_time / pause_count;
            // The step is at least 1, so totals under 25 still finish; 10200 gives 408 per step.
            // The last step can overshoot, so the exact total is written after the loop. A total
            // of 0 skips the loop entirely.
            int total_step = Mathf.Max(1, total / (int)pause_count);
            while (tmp_total < total) {
                yield return new WaitForSeconds(time_step);
                tmp_total += total_step;
                total_text.text = total_str.Replace("#p", tmp_total.ToString());
            }
            total_text.text = total_str.Replace("#p", total.ToString());


            float scale_time = 0.25f;
            float elapsed_time = 0;

            RectTransform rect = total_text.GetComponent<RectTransform>();
            Vector3 from_scale = new Vector3(1,1,1);
            Vector3 to_scale = new Vector3(1.1f,1.1f,1);
            while(elapsed_time <= scale_time)
            {
                elapsed_time += Time.deltaTime;
                rect.localScale = Vector3.Lerp(from_scale,to_scale,(elapsed_time/(scale_time)));
                yield return new WaitForEndOfFrame();
            }
            elapsed_time = 0;
            while(elapsed_time <= scale_time)
            {
                elapsed_time += Time.deltaTime;
                rect.localScale = Vector3.Lerp(to_scale,from_scale,(elapsed_time/(scale_time)));
                yield return new WaitForEndOfFrame();
            }
            
            yield break;
        }
    }
}
