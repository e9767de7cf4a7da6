/*
 * Shows a per-level guide. Start clones a template button once per level; pressing a button
 * highlights it and fills in the texts, task list and image for that level. Task texts come from
 * LevelsTasksXML, which Awake parses into a dictionary keyed by level. Advice, hint and numbered
 * strategy lines come from localization keys built from the level number, and the image comes from
 * Resources.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;


namespace game
{
    public class GuideScene : MonoBehaviour
    {
        public GameObject buttons_holder;
        public Text level_text, tasks_text, advice_text, hint_text, strategy_text;
        public Slider slider;
        public Image level_image;
        public int levels_count = 65;
        public int first_load_level = 1;
        /// <summary>
        /// ConvertColor takes components from 0 to 255; pressed_color tints the selected level
        /// button.
        /// </summary>
        Color normal_color = CommonIncludes.ConvertColor(255, 255, 255, 255), pressed_color = CommonIncludes.ConvertColor(255, 180, 152, 255);
        UnityEngine.UI.Button current_button, first_press_button;

        public TextAsset LevelsTasksXML;
        Dictionary<int, string> levelsTasksStrings = new Dictionary<int, string>();

        void Awake()
        {
            fillLevelsTasksStrings();
        }

        void Start()
        {
            UnityEngine.UI.Button template_button = buttons_holder.GetComponentInChildren<UnityEngine.UI.Button>(true);
            for (int a = 1; a <= levels_count; a++)
            {
                UnityEngine.UI.Button next_button = Instantiate(template_button, template_button.transform.parent);
                next_button.GetComponentInChildren<Text>().text = a.ToString();
                // A per-iteration copy keeps each listener bound to its own level number.
                int _level_num = a;
                next_button.onClick.AddListener(() => levelButtonPress(next_button, _level_num));
                if (a == first_load_level)
                {
                    first_press_button = next_button;
                }
            }
            template_button.gameObject.SetActive(false);
            // On first activation, OnEnable runs before Start while first_press_button is still
            // null, so the initial selection happens here.
            levelButtonPress(first_press_button, first_load_level);
        }

        void OnEnable()
        {
            if (first_press_button)
            {
                levelButtonPress(first_press_button, first_load_level);
            }
            // slider.value is set again through a zero-delay doAfterSeconds coroutine.
            StartCoroutine(CommonIncludes.doAfterSeconds(0f, () => slider.value = 1f));
        }

        void levelButtonPress(UnityEngine.UI.Button button, int level_num)
        {
            // Pressing the current button again does nothing, so OnEnable leaves the selection
            // unchanged when the first level is already selected.
            if ((button == null) || (level_num > levels_count) || (button == current_button))
            {
                return;
            }
            CSoundManager.buttonClick();
            if (current_button)
            {
                current_button.GetComponent<Image>().color = normal_color;
            }
            current_button = button;
            current_button.GetComponent<Image>().color = pressed_color;
            fillStrings(level_num);
            slider.value = 1f;
        }

        void fillStrings(int level_num)
        {
            level_text.text = TextReplaceController.getTextWithParameter("Level", level_num);
            string level = null;
            // A level missing from the XML leaves level null, and it is assigned to tasks_text as
            // is.
            levelsTasksStrings.TryGetValue(level_num, out level);
            tasks_text.text = level;
            string prefix = "M" + level_num + "_normal_";
            advice_text.text = TextReplaceController.getTextByKey(prefix + "advice");
            hint_text.text = TextReplaceController.getTextByKey(prefix + "hint");
            List<string> strategyStrings = new List<string>();
            int strcount = 1;
            string strategyKey = prefix + "strategy" + strcount;
            string curentStratage = TextReplaceController.getTextByKey(strategyKey);
            // The loop ends at the first strategyN key that getTextByKey returns unchanged.
            // Example: with strategy1 and strategy2 present and strategy3 absent, the result is
            // "1. …\n2. …".
            while (curentStratage != strategyKey)
            {
                strategyStrings.Add(strcount + ". " + curentStratage);
                strcount++;
                strategyKey = prefix + "strategy" + strcount;
                curentStratage = TextReplaceController.getTextByKey(strategyKey);
            }
            strategy_text.text = string.Join("\n", strategyStrings.ToArray());
            level_image.sprite = Resources.Load<Sprite>("guide" + level_num);
            // Frees the previously shown guide sprite once nothing references it.
            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// Заполняем словарь текстами заданий по ключу - номер уровня
        /// </summary>
        void fillLevelsTasksStrings()
        {
            if (LevelsTasksXML == null)
            {
                return;
            }
            // The XML is scanned line by line by position rather than parsed. Short lines (under
            // 14 characters) open or close a level; longer lines starting with a tab and "<obj"
            // add one task; all other lines are ignored.
            int end_length = 2;
            string what_search = "\t<obj";
            string search_level = "<level";
            var lines = LevelsTasksXML.text.Split('\n');
            List<string> levelsStrings = new List<string>();
            int curent_level = -1;
            for (int a = 0; a < lines.Length; a++)
            {
                var curentLine = lines[a];
                if (curentLine.Length < 14)
                {
                    if (curentLine.StartsWith(search_level))
                    {
                        // Cuts off the "<level" prefix and the last end_length characters.
                        // Example: the 10-character line "<level12>\r" gives Substring(6, 2) =
                        // "12".
                        curent_level = int.Parse(curentLine.Substring(search_level.Length, curentLine.Length - search_level.Length - end_length));
                    }
                    else if (curentLine.StartsWith("</"))
                    {
                        // A closing tag stores the collected tasks under curent_level;
                        // Dictionary.Add throws if that level number was already stored.
                        levelsTasksStrings.Add(curent_level, string.Join("\n", levelsStrings.ToArray()));
                        levelsStrings.Clear();
                    }
                }
                else if (curentLine.Substring(0, what_search.Length) == what_search)
                {
                    int first_quoat = curentLine.IndexOf('\"');                // start (value="word_key" 		key="char_num")
                    int second_quoat = curentLine.IndexOf('\"', first_quoat + 1);
                    int third_quoat = curentLine.IndexOf('\"', second_quoat + 1);
                    int forth_quoat = curentLine.IndexOf('\"', third_quoat + 1);      // end

                    first_quoat += 1;
                    third_quoat += 1;
                    // token is the text between the first pair of quotes and key is the text
                    // between the second pair; each pair becomes one localized line with key as
                    // its parameter.
                    string key = curentLine.Substring(third_quoat, forth_quoat - third_quoat);
                    string token = curentLine.Substring(first_quoat, second_quoat - first_quoat);
                    levelsStrings.Add(TextReplaceController.getTextWithParameter(token, key));
                }
            }
        }
    }
}
