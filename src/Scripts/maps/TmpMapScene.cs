/*
 * Drives a level-select map screen with two level sets, standard and collect. On start it reads
 * saved progress for each level to pick icons and hide locked levels. It also finds the current
 * level in each set and lays out dotted roads, revealing four road points per completed level. The
 * player can switch sets behind a fade panel, pan the map by dragging or by hovering over edge
 * zones, and click a level once to select it and again to launch its scene. Pan limits come from
 * the camera viewport, are recomputed whenever the aspect ratio changes, and stay zero until the
 * first Update.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
namespace game {
    public class TmpMapScene : MonoBehaviour {
        public GameObject map;
        public Vector3 border_offset;
        public GameObject bubble;
        public GameObject complete_se_text;
        public GameObject complete_ce_text;
        public Text anh_count_text;        
        public Image dark_panel;
        public GameObject collect_levels_tutor;
        public GameObject minigame_tutor;
        public GameObject bonus_lvl_tutor;
        //maps
        public List<GameObject> standard_levels;
        public List<GameObject> collect_levels;
        public List<GameObject> mini_levels;
        /// <summary>
        /// Four anchored positions for the map; updateMapPosition picks one by the current level's
        /// number range.
        /// </summary>
        public List<Vector2> map_positions;
        public List<Sprite> gold_icon;
        public List<Sprite> silver_icon;
        public List<Sprite> bronze_icon;
        public List<Sprite> standard_icon;
        public List<Sprite> fingers_icon;
        public List<int> puzzle_levels;
        public List<GameObject> bonus_levels;
        public GameObject finger;
        public GameObject path_graf;
        public GameObject path_graf_CE;
        public GameObject point_template_SE;
        public GameObject point_template_CE;
        public float shift_speed = 100f;
        /// <summary>
        /// Levels numbered at or below this use the first sprite of each icon pair and of
        /// fingers_icon; higher levels use the second.
        /// </summary>
        public int icon_border_level = 5;
        /// <summary>
        /// True while the standard set is shown; switchButtons flips it, and most lookups choose
        /// the standard or collect list from it.
        /// </summary>
        bool standard_levels_visible = true;       
        /// <summary>
        /// Current level numbers parsed from button names; the collect one is a global level
        /// number, not an index into collect_levels.
        /// </summary>
        int max_standard_count = 1;
        int max_collect_count = 1;
        float blink_time = 0.5f;
        List<GameObject> path_points_SE;
        List<GameObject> path_points_CE;
        GameObject road_SE;
        GameObject road_CE;
        Button standard_current_level;
        Button collect_current_level;
        Text bubble_text;
        RectTransform map_rect;
        /// <summary>
        /// Starts at 0, so the first Update always sees a change and calls resizeMap, which fills
        /// the border fields below.
        /// </summary>
        float current_aspect;
        Coroutine horisontal_shift_c;
        Coroutine vertical_shift_c;       
        /// <summary>
        /// Pan limits in the map's anchored units; the code treats anchoredPosition as the map's
        /// top-left corner, so x plus width is its right edge and y minus height is its bottom
        /// edge.
        /// </summary>
        Vector2 border_left_top;
        Vector2 border_left_bottom;
        Vector2 border_right_top;
        Vector2 border_right_bottom;
        Vector2 default_map_position;
        /// <summary>
        /// Drag reference points, reset every frame by drag so that each frame applies only the
        /// latest mouse movement.
        /// </summary>
        Vector3 start_mouse_position;
        Vector3 start_map_position;
        bool drag_enabled = false;
        MapBubble map_bubble;
        Image finger_sprite;
        
        void Start() {
            CSoundManager.SetAllSoundVolume();
            // A level1_medal of 0 would be treated as locked below; setting it to -1 makes level 1
            // the current, playable level on the first run.
            if (CProfileManager.getProperty("level1_medal") == 0) {
                CProfileManager.setProperty("level1_medal", -1);
                CProfileManager.saveProfile();
            }
            // Counts how many of levels 101 to 104 have a best_horses value of 3 or more; award26_
            // is set once, and only when all four qualify.
            int count = 0;
            for (int i=101; i<=104; i++) {
                if (CProfileManager.getProperty("level" + i + "_best_horses") >= 3) count++;
            }
            int needCount = 4;
            if (CProfileManager.getProperty("award26_") == 0 && count >= needCount) {
                CProfileManager.setProperty("award26_", 1);
                CProfileManager.saveProfile();
            }

            map_rect = map.GetComponent<RectTransform>();                        
            default_map_position = map_rect.anchoredPosition;
            map_bubble = new MapBubble(bubble, map, gameObject);
            // Global level numbers run through the standard set first and then the collect set, so
            // with 50 standard levels, level 51 is collect_levels[0].
            int level_count = standard_levels.Count + collect_levels.Count;
            int bronze_score = 0;
            // The last button of each list is the fallback current level, used when no saved level
            // in that set has medal -1.
            standard_current_level = standard_levels[standard_levels.Count-1].GetComponent<Button>();
            collect_current_level = collect_levels[collect_levels.Count-1].GetComponent<Button>();
            // Walks from the highest level down, so when several levels have medal -1, the
            // lowest-numbered one is assigned last and becomes current. A medal of 0 is treated as
            // locked, -1 as current, and 1 to 3 as bronze, silver and gold.
            for (int i=level_count; i>=1; i--) {
                int medal = CProfileManager.getProperty("level" + i + "_medal");
                GameObject _current_level = (i <= standard_levels.Count)?standard_levels[i-1]:collect_levels[i-standard_levels.Count-1];
                switch (medal) {
                    case 0:                    
                        _current_level.GetComponent<Image>().sprite = (i <= icon_border_level)?standard_icon[0]:standard_icon[1];                        
                        _current_level.GetComponent<RectTransform>().sizeDelta = new Vector2(90f, 90f);
                        // Locked levels stay visible only in map-cheat mode.
                        if (!GameController.isMapCheats) _current_level.SetActive(false);
                        break;
                    case -1:                        
                        _current_level.GetComponent<Image>().sprite = (i <= icon_border_level)?standard_icon[0]:standard_icon[1];                        
                        _current_level.GetComponent<RectTransform>().sizeDelta = new Vector2(90f, 90f);
                        // The current level's button is also lowered by 20 units so it stands
                        // apart from the others.
                        _current_level.GetComponent<RectTransform>().anchoredPosition += new Vector2(0f, -20f);
                        if (i <= standard_levels.Count) {
                            standard_current_level = _current_level.GetComponent<Button>();                            
                        }
                        else {
                            collect_current_level = _current_level.GetComponent<Button>();
                        }
                        break;
                    case 3:                        
                        _current_level.GetComponent<Image>().sprite = (i <= icon_border_level)?gold_icon[0]:gold_icon[1];                        
                        bronze_score ++;
                        break;
                    case 2:                        
                        _current_level.GetComponent<Image>().sprite = (i <= icon_border_level)?silver_icon[0]:silver_icon[1];                        
                        bronze_score ++;
                        break;
                    case 1:                        
                        _current_level.GetComponent<Image>().sprite = (i <= icon_border_level)?bronze_icon[0]:bronze_icon[1];                        
                        bronze_score ++;
                        break;
                }
            }
            path_points_SE = new List<GameObject>();
            path_points_CE = new List<GameObject>();
            // The templates' parents are the road containers that switchButtons toggles.
            road_SE = point_template_SE.transform.parent.gameObject;
            road_CE = point_template_CE.transform.parent.gameObject;
            createPaths(path_graf, point_template_SE, path_points_SE);
            createPaths(path_graf_CE, point_template_CE, path_points_CE);
            // Button names follow Level_N; Replace strips the prefix so that Level_7 parses to 7,
            // and any other name format makes int.Parse throw.
            max_standard_count = int.Parse(standard_current_level.name.Replace("Level_", string.Empty));
            max_collect_count = int.Parse(collect_current_level.name.Replace("Level_", string.Empty));            
            if (max_standard_count == 1) standard_levels[0].SetActive(true);
            // The standard counter shows the current level number minus one, or the full number
            // once the last standard level has a medal. For example, current Level_8 with the last
            // level unmedalled shows 7/total.
            complete_se_text.GetComponent<Text>().text = ((CProfileManager.getProperty("level" + standard_levels.Count + "_medal") > 0)?max_standard_count.ToString():((max_standard_count-1).ToString())) + "/" + standard_levels.Count;
            // The collect counter subtracts a fixed 50, or 51 when the last collect level has no
            // medal, from the current collect level number. For example, current level 53
            // unfinished shows 2/total.
            complete_ce_text.GetComponent<Text>().text = ((CProfileManager.getProperty("level" + level_count + "_medal") > 0 )?(max_collect_count-50).ToString():((max_collect_count-51).ToString())) + "/" + collect_levels.Count;
            anh_count_text.text = CProfileManager.getProperty("all_anh_parts") + "/ 20";
            finger.transform.position = standard_current_level.transform.position;
            finger_sprite = CommonIncludes.getChildGameObject(finger, "finger_img").GetComponent<Image>();
            finger_sprite.sprite = fingers_icon[(max_standard_count <= icon_border_level)?0:1];
            updateMapPosition();
            // A negative full_time makes showPath reveal points without waiting; with four points
            // per level, current level 5 reveals points 0 through 16 at once. For level 1 the
            // range is empty and nothing is shown.
            StartCoroutine(showPath(path_points_SE, 0, (max_standard_count-1)*4, -1f));
            // The road is already fully revealed at this point; the first-time reveal hides and
            // re-animates the newest segment.
            showFirstTimeLevel();
            // The collect tutorial appears once, after the last standard level has a medal and
            // collector mode is on; otherwise the switch button is hidden unless cheats are
            // enabled.
            if (CProfileManager.getProperty("level" + standard_levels.Count + "_medal") > 0 && GameController.isCollectorMode) {
                if (CProfileManager.getProperty("collect_levels_enable") == 0) {
                    collect_levels_tutor.SetActive(true);
                    finger.transform.position = collect_levels_tutor.transform.position;
                    CProfileManager.setProperty("collect_levels_enable", 1);
                    CProfileManager.saveProfile();
                }
            }
            else {
                if (!GameController.isMapCheats) CommonIncludes.getChildGameObject(map, "SwitchLevels").SetActive(false);
            }
            disableMiniGames();
        }
        /// <summary>
        /// Snaps the map to one of four preset positions and stores it as the default that
        /// resizeMap restores. Numbers 1–5 use the first, 6–19 the second and 20–39 the third;
        /// anything else, including collect numbers above 39, uses the fourth.
        /// </summary>
        void updateMapPosition() {
            //map position
            int map_number = (standard_levels_visible)?max_standard_count:max_collect_count;
            if (map_number >= 1 && map_number <= 5) map_rect.anchoredPosition = map_positions[0];
                else if (map_number >= 6 && map_number <= 19) map_rect.anchoredPosition = map_positions[1];
                    else if (map_number >= 20 && map_number <= 39) map_rect.anchoredPosition = map_positions[2];
                        else map_rect.anchoredPosition = map_positions[3];
            default_map_position = map_rect.anchoredPosition;
        }
        /// <summary>
        /// Turns every Graf point into a hidden road dot under the template's parent, reusing the
        /// template itself as point 0 so that holder indices match graf point indices. Clones copy
        /// the template's inactive state, so every dot starts hidden.
        /// </summary>
        void createPaths(GameObject _path, GameObject _template, List<GameObject> holder) {
            Graf _graf = _path.GetComponent<Graf>();
            _template.transform.position = _graf.points[0];
            _template.SetActive(false);
            holder.Add(_template);
            for (int i=1; i<_graf.points.Count; i++) {
                GameObject _pt = Object.Instantiate(_template, _template.transform.parent);
                _pt.transform.position = _graf.points[i];
                holder.Add(_pt);
            }
        }
        /// <summary>
        /// Hides every point from 'from' to the end, then activates from..to inclusive, waiting
        /// full_time divided by the span before each one. For example, 4 to 8 over 0.5 s waits
        /// 0.125 s per dot. The guard rejects empty or negative ranges, so the division never sees
        /// zero.
        /// </summary>
        IEnumerator showPath(List<GameObject> points, int from, int to, float full_time) {
            print("SHOW  from:" + from + "  to:" + to);
            if (to <= from || to > points.Count  || from < 0) yield break;
            for (int i=from; i<points.Count; i++) points[i].SetActive(false);
            float show_time = full_time/(to-from);
            for (int i=from; i<=to; i++) {
                if (full_time >= 0f) yield return new WaitForSeconds(show_time); 
                points[i].SetActive(true);
            }
        }
        /// <summary>
        /// Cycles a red highlight along points from..to, holding each for pause_time and wrapping
        /// back to 'from' until the coroutine is stopped.
        /// </summary>
        IEnumerator animPath(List<GameObject> points, int from, int to, float pause_time) {      
            if (to <= from || to > points.Count) yield break;       
            int current_point = from;
            while (true) {
                points[current_point].GetComponent<Image>().color = Color.red;
                yield return new WaitForSeconds(pause_time);
                points[current_point].GetComponent<Image>().color = Color.white;
                current_point = (current_point == to)?from:current_point+1;
            }
        }
        /// <summary>
        /// On the first visit to the current level of the visible set, hides its button and the
        /// finger, then reveals that level's road segment over half a second (points 4 to 8 for
        /// level 3). After that it grows the button and fades in the finger over one second with a
        /// sound. The firsttime flag is saved at once, so this runs once per level; for level 1 the
        /// segment start is negative and showPath skips it.
        /// </summary>
        void showFirstTimeLevel() {
            int _cur_level = (standard_levels_visible)?max_standard_count:max_collect_count;
            RectTransform _button_rect = (standard_levels_visible)?standard_levels[_cur_level-1].GetComponent<RectTransform>():collect_levels[_cur_level-standard_levels.Count-1].GetComponent<RectTransform>();
            print(">>> cur level: " + _cur_level);
            if (CProfileManager.getProperty("level"+_cur_level+"_firsttime") == 0) {                
                Image finger_image = finger.GetComponentInChildren<Image>(true);
                _button_rect.localScale = new Vector3(0f, 0f, 0f);
                finger_image.color = new Color(1f, 1f, 1f, 0f);
                StartCoroutine(CommonIncludes.doAfterSeconds(0f, delegate {
                    int _path_level = (standard_levels_visible)?_cur_level:_cur_level-standard_levels.Count;
                    StartCoroutine(showPath((standard_levels_visible)?path_points_SE:path_points_CE, (_path_level-2)*4, (_path_level-1)*4, 0.5f));
                }));
                StartCoroutine(CommonIncludes.doAfterSeconds(0.5f, delegate {
                    StartCoroutine(CommonIncludes.universalTimeLerp(0f, 1f, 1f, delegate(float v) {                        
                        _button_rect.localScale = new Vector3(v, v, v);                        
                    }));
                    StartCoroutine(CommonIncludes.universalTimeLerp(0f, 1f, 1f, delegate(float v) {                        
                        finger_image.color = new Color(1f, 1f, 1f, v);                        
                    }));
                    GetComponent<AudioSource>().Play();
                }));
                CProfileManager.setProperty("level"+_cur_level+"_firsttime", 1);
                CProfileManager.saveProfile();
            }
        }
        /// <summary>
        /// Polls the aspect ratio each frame so the borders follow window resizes, then applies any
        /// active drag.
        /// </summary>
        void Update() {
            if (current_aspect != Camera.main.aspect) {
                resizeMap();
            }
            drag();
        }
        /// <summary>
        /// Fades the dark panel in and back out over two blink_time spans and swaps the level sets
        /// at the midpoint, while the screen is darkest; the panel object is turned off when the
        /// fade ends.
        /// </summary>
        public void switchButtons(Button _button) {            
            Color panel_color = dark_panel.color;
            dark_panel.gameObject.SetActive(true);
            StartCoroutine(CommonIncludes.universalPingPongLerp(0f, 1f, blink_time, true, delegate(float v) {
                panel_color.a = v;
                dark_panel.color = panel_color;
            }));
            StartCoroutine(CommonIncludes.doAfterSeconds(blink_time*2, delegate {
                dark_panel.gameObject.SetActive(false);
            }));
            StartCoroutine(CommonIncludes.doAfterSeconds(blink_time, delegate {
                standard_levels_visible = !standard_levels_visible;
                standard_levels.ForEach(delegate(GameObject s) {
                    s.SetActive(standard_levels_visible);                
                });
                collect_levels.ForEach(delegate(GameObject s) {                    
                    s.SetActive(!standard_levels_visible);
                });
                updateMapPosition();
                collect_levels_tutor.SetActive(false);
                disableMiniGames();
                // Hides the collect levels after the current one, from index max_collect_count
                // minus the standard count onward. With 50 standard levels and current level 53,
                // collect_levels[3] (level 54) and later are turned off.
                for (int i=max_collect_count-standard_levels.Count; i<collect_levels.Count; i++) {
                    collect_levels[i].SetActive(false);
                }
                showFirstTimeLevel();
                finger.transform.position = (standard_levels_visible)?standard_current_level.transform.position:collect_current_level.transform.position;
                // The finger sprite is chosen from max_standard_count even in collect view.
                finger_sprite.sprite = fingers_icon[(max_standard_count <= icon_border_level)?0:1];
                road_SE.SetActive(standard_levels_visible);
                road_CE.SetActive(!standard_levels_visible);
                complete_se_text.SetActive(standard_levels_visible);
                complete_ce_text.SetActive(!standard_levels_visible);
            }));
        }
        /// <summary>
        /// Each mini-game button is shown only when the level named in its MinimumNeedLevel has a
        /// positive medal and its IsStandardEdition matches the visible set; shown buttons get
        /// their hint. In cheat mode all buttons are left as they are.
        /// </summary>
        void disableMiniGames() {
            if (GameController.isMapCheats) return;
            foreach (GameObject _level in mini_levels) {
                MapButtonConfig _config = _level.GetComponent<MapButtonConfig>();
                if (CProfileManager.getProperty("level" + _config.MinimumNeedLevel + "_medal") <= 0 || standard_levels_visible != _config.IsStandardEdition) {
                    _level.SetActive(false);
                }
                else {
                    _level.SetActive(true);
                    showMiniGameHint(_level);
                }
            }
        }
        /// <summary>
        /// For a mini-game never scored (best_total 0), lights its aura. The first time only, it
        /// moves the shared tutorial over the button and saves a map_t flag, so the tutorial is not
        /// placed there again.
        /// </summary>
        public void showMiniGameHint(GameObject mini_game) {
            int level_number = int.Parse(mini_game.name.Replace("Level_", string.Empty));
            if (CProfileManager.getProperty("level" + level_number + "_best_total") == 0) {
                CommonIncludes.getChildGameObject(mini_game, "aura").SetActive(true);
                if (CProfileManager.getProperty("level" + level_number + "map_t") == 0) {
                    // For level 10002, mirrors the tutorial pivot vertically so the tutorial sits
                    // on the other side of the button.
                    if (level_number == 10002) {
                        Vector2 _pivot = minigame_tutor.GetComponent<RectTransform>().pivot;
                        minigame_tutor.GetComponent<RectTransform>().pivot = new Vector2(_pivot.x, -_pivot.y);
                    }
                    minigame_tutor.transform.position = mini_game.transform.position;
                    minigame_tutor.SetActive(true);
                    CProfileManager.setProperty("level" + level_number + "map_t", 1);
                    CProfileManager.saveProfile();
                }
            }
        }

        /// <summary>
        /// Same aura and one-time tutorial logic as showMiniGameHint, using the bonus tutorial
        /// object and no pivot change.
        /// </summary>
        void bonusLevelsHint(GameObject bonusLevel) {
            int level_number = int.Parse(bonusLevel.name.Replace("Level_", string.Empty));
            if (CProfileManager.getProperty("level" + level_number + "_best_total") == 0) {
                CommonIncludes.getChildGameObject(bonusLevel, "aura").SetActive(true);
                if (CProfileManager.getProperty("level" + level_number + "map_t") == 0) {
                    bonus_lvl_tutor.transform.position = bonusLevel.transform.position;
                    bonus_lvl_tutor.SetActive(true);
                    CProfileManager.setProperty("level" + level_number + "map_t", 1);
                    CProfileManager.saveProfile();
                }
            }
        }
        /// <summary>
        /// Converts the viewport corners to world points, scales them by 100 and pulls them inward
        /// by border_offset (added on the left, subtracted on the right) to get the pan limits. It
        /// then snaps the map back to its default position.
        /// </summary>
        void resizeMap() {
            current_aspect = Camera.main.aspect;
            border_left_top = Camera.main.ViewportToWorldPoint(new Vector2(0f, 1f))*100f + border_offset;            
            border_left_bottom = Camera.main.ViewportToWorldPoint(new Vector2(0f, 0f))*100f + border_offset;
            border_right_top = Camera.main.ViewportToWorldPoint(new Vector2(1f, 1f))*100f - border_offset;            
            border_right_bottom = Camera.main.ViewportToWorldPoint(new Vector2(1f, 0f))*100f - border_offset;
            map_rect.anchoredPosition = default_map_position;
        }        
        /// <summary>
        /// The first click on a level only selects it and moves the finger there; a click on the
        /// level already selected plays it. In the standard set level 51 also uses the first finger
        /// sprite, while the collect set always uses the second.
        /// </summary>
        public void buttonClick(Button _button) {
            if (standard_levels_visible) {
                if (standard_current_level == _button) { playLevel(_button); } else { standard_current_level = _button; }
                int map_number = int.Parse(_button.name.Replace("Level_", string.Empty));
                bool showFirstSprite = map_number <= icon_border_level || map_number == 51;
                finger_sprite.sprite = fingers_icon[(showFirstSprite)?0:1];
            }
            else 
            {
                if (collect_current_level == _button) { playLevel(_button); } else { collect_current_level = _button; }
                finger_sprite.sprite = fingers_icon[1];
            }

            finger.transform.position = _button.transform.position;
        }
        /// <summary>
        /// A button without MapButtonConfig acts as a generic play button and launches the selected
        /// level of the visible set instead.
        /// </summary>
        public void playLevel(Button clickedLevel) {
            Button _pressedButton = clickedLevel;
            if (_pressedButton.GetComponent<MapButtonConfig>() == null) {
                _pressedButton = (standard_levels_visible)?standard_current_level:collect_current_level;
            }
            //level number
            int level_number = int.Parse(_pressedButton.name.Replace("Level_", string.Empty));        
            GameController.Current_level_number = level_number;
            //check exist cartoon
            string _has_cartoon = CartoonController.showCartoonScene(level_number, true);
            // A non-empty cartoon scene name takes priority. Otherwise the scene is the config's
            // GoToSceneName, or the button's own name when that is empty.
            if (_has_cartoon != string.Empty) {
                CSceneManager.Instance.moveToScene(_has_cartoon, false);
                return;
            } else {
                //check minigame
                string _scene_to = _pressedButton.GetComponent<MapButtonConfig>().GoToSceneName;
                CSceneManager.Instance.moveToScene(_scene_to == string.Empty ? _pressedButton.gameObject.name : _scene_to, false);
            }
        }
        //==== moveTo Scene ====
        public void moveToScene(string scene_name) {
            CSoundManager.buttonClick(null);
            CSceneManager.Instance.moveToScene(scene_name, false);
        }
        /// <summary>
        /// Types 0 to 3 start left, right, top and bottom pans. Each axis keeps one coroutine,
        /// restarted on re-entry, so a horizontal and a vertical pan can run together. Hover is
        /// ignored while dragging.
        /// </summary>
        public void mouseOverHoverZone(int type) {
            if (drag_enabled) return;
            switch (type) {
                case 0:
                    if (horisontal_shift_c != null) StopCoroutine(horisontal_shift_c);
                    horisontal_shift_c = StartCoroutine(horisontalShift(MapShiftSide.LEFT));
                    break;
                case 1:
                    if (horisontal_shift_c != null) StopCoroutine(horisontal_shift_c);
                    horisontal_shift_c = StartCoroutine(horisontalShift(MapShiftSide.RIGHT));
                    break;
                case 2:
                    if (vertical_shift_c != null) StopCoroutine(vertical_shift_c);
                    vertical_shift_c = StartCoroutine(verticalShift(MapShiftSide.TOP));
                    break;
                case 3:
                    if (vertical_shift_c != null) StopCoroutine(vertical_shift_c);
                    vertical_shift_c = StartCoroutine(verticalShift(MapShiftSide.BOTTOM));
                    break;
            }
        }
        /// <summary>
        /// LEFT moves the map right until its left edge reaches the left border; RIGHT moves it
        /// left until its right edge (x plus width) reaches the right border. Speed is shift_speed
        /// units per second through deltaTime, and the loop ends by itself at the limit.
        /// </summary>
        IEnumerator horisontalShift(MapShiftSide side) {
            if (side == MapShiftSide.LEFT) {
                while (map_rect.anchoredPosition.x < border_left_top.x) {
                    map_rect.anchoredPosition = new Vector2(map_rect.anchoredPosition.x + shift_speed * Time.deltaTime, map_rect.anchoredPosition.y);                                        
                    yield return new WaitForEndOfFrame();
                }
            }
            else {
                while (map_rect.anchoredPosition.x + map_rect.rect.width > border_right_top.x) {
                    map_rect.anchoredPosition = new Vector2(map_rect.anchoredPosition.x - shift_speed * Time.deltaTime, map_rect.anchoredPosition.y);                    
                    yield return new WaitForEndOfFrame();
                }
            }
        }
        /// <summary>
        /// TOP lowers y until it reaches the top border; BOTTOM raises y until the bottom edge (y
        /// minus height) reaches the bottom border. These match the clamps in drag.
        /// </summary>
        IEnumerator verticalShift(MapShiftSide side) {
            if (side == MapShiftSide.TOP) {
                while (map_rect.anchoredPosition.y > border_left_top.y) {
                    map_rect.anchoredPosition = new Vector2(map_rect.anchoredPosition.x, map_rect.anchoredPosition.y - shift_speed * Time.deltaTime);
                    yield return new WaitForEndOfFrame();
                }
            }
            else {
                while (map_rect.anchoredPosition.y - map_rect.rect.height < border_right_bottom.y) {
                    map_rect.anchoredPosition = new Vector2(map_rect.anchoredPosition.x, map_rect.anchoredPosition.y + shift_speed * Time.deltaTime);                                        
                    yield return new WaitForEndOfFrame();
                }
            }
        }
        /// <summary>
        /// Leaving a zone stops the pan on that axis only.
        /// </summary>
        public void mouseExitHoverZone(int type) {
            switch (type) {
                case 0:
                case 1:
                    if (horisontal_shift_c != null) StopCoroutine(horisontal_shift_c);
                    break;
                case 2:
                case 3:
                    if (vertical_shift_c != null) StopCoroutine(vertical_shift_c);
                    break;
            }
        }
        /// <summary>
        /// The switch button's bubble names the set it would switch to; level buttons show their
        /// parsed level number.
        /// </summary>
        public void showBubble(Button _button) {
            if (_button.name == "SwitchButton") {
                string _text = (standard_levels_visible)?TextReplaceController.getTextByKey("CollectionLevels"):TextReplaceController.getTextByKey("NormalLevels");
                map_bubble.show(_text, _button);
            }
            else {
                int level_number = int.Parse(_button.name.Replace("Level_", string.Empty));
                map_bubble.show(level_number, _button);
            }
        }
        public void hideBubble() {
            map_bubble.hide();
        }
              
        /// <summary>
        /// Ignores repeated presses while a drag is active and records where the mouse and the map
        /// start.
        /// </summary>
        public void pointerDown() {
            if (drag_enabled) return;
            drag_enabled = true;
            start_mouse_position = Input.mousePosition;
            start_map_position = map_rect.anchoredPosition;
        }
        /// <summary>
        /// Called every frame from Update. Mouse movement since the last frame becomes a fraction
        /// of the screen times 1000, so moving a tenth of the screen width moves the map 100 units.
        /// The result is clamped so no map edge passes its border, and the start points are reset
        /// for the next frame.
        /// </summary>
        public void drag() {
            if (drag_enabled) {
                Vector2 v = start_map_position + Camera.main.ScreenToViewportPoint(Input.mousePosition - start_mouse_position)*1000f;
                if (v.x > border_left_top.x) v.x = border_left_top.x;
                else if (v.x + map_rect.rect.width < border_right_top.x) v.x = border_right_top.x - map_rect.rect.width;
                if (v.y < border_left_top.y) v.y = border_left_top.y;
                else if (v.y - map_rect.rect.height > border_right_bottom.y) v.y = border_right_bottom.y + map_rect.rect.height;
                map_rect.anchoredPosition = v;
                start_map_position = map_rect.anchoredPosition;
                start_mouse_position = Input.mousePosition;
            }
        }
        public void pointerUp() {
            drag_enabled = false;
        }
        /// <summary>
        /// Direction passed to the hover pan coroutines.
        /// </summary>
        enum MapShiftSide {
            LEFT, RIGHT, TOP, BOTTOM
        }
    }
}
