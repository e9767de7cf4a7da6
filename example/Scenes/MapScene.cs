/*
 * Builds the level map around TmpMapScene. It creates a camera, a canvas holding a large draggable
 * map, the 50 standard level buttons (shown) and 15 collection level buttons (hidden), and one
 * button per tournament or minigame, placed above the level that unlocks it. It also builds a road
 * Graf per edition, the edition switch, hint panels, edge hover zones, counters and the level
 * bubble. Every button routes clicks and hover to scene methods, passing the Button itself as the
 * argument. All the objects are handed to the scene through Set. A per-frame callback prints
 * DescribeMap's summary each time it changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using game;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Example
{
    public static partial class Scenes
    {
        /// <summary>The levels that hold a puzzle piece: their scenes place it, the map's buttons and the puzzle show it (profile keys puzzle_part{N}).</summary>
        public static readonly int[] PuzzleLevels = { 1, 8, 13, 18, 23, 28, 33, 38, 43, 48 };

        /// <summary>The standard and collection levels on the map.</summary>
        public const int StandardLevels = 50, CollectionLevels = 15;

        /// <summary>A blank placeholder picture, as the art that the scene file refers to.</summary>
        static Sprite MapSprite(string name, int width = 8, int height = 8)
        {
            // Creates a blank texture carrying the requested name, wrapped in a full-size sprite
            // with a centred pivot.
            var tex = new Texture2D(width, height) { name = name };
            return Sprite.Create(tex, new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f));
        }

        static Text MapText(string name, GameObject parent, string text = "", bool active = true)
        {
            Text t = Add<Text>(UI(name, parent, active));
            t.text = text;
            return t;
        }

        static GameObject MapUI(string name, GameObject parent, float x, float y, float w, float h, bool active = true)
        {
            GameObject go = UI(name, parent, active);
            var rt = (RectTransform)go.transform;
            rt.anchoredPosition = new Vector2(x, y);
            rt.sizeDelta = new Vector2(w, h);
            return go;
        }

        /// <summary>
        /// Fresh UnityEvents are supplied for all four hooks so that persistent listeners can be
        /// added to them straight away. The hit sound is optional.
        /// </summary>
        static SimpleButton Hover(GameObject go, AudioClip hit = null)
        {
            return Add<SimpleButton>(go, "hit_sound", hit, "down_events", new UnityEvent(), "up_events", new UnityEvent(),
                "enter_events", new UnityEvent(), "exit_events", new UnityEvent());
        }

        static GameObject MapCamera()
        {
            GameObject cam = Obj("Main Camera");
            // The MainCamera tag is what Camera.main looks for.
            cam.tag = "MainCamera";
            cam.transform.position = new Vector3(0f, 0f, -10f);
            Add<Camera>(cam);
            return cam;
        }

        // A winding road of ten levels a row over the map; the collection levels on their own part of it.
        static Vector2 LevelPosition(int n)
        {
            // Standard levels run in rows of ten, 300 apart, and every second row is reversed so
            // the road snakes. Level 1 is at (-1350, 900), level 10 at (1350, 900), level 11 back
            // at (1350, 650), and level 50 at (1350, -100). Higher numbers use rows of five, 600
            // apart: level 51 is at (-1200, -200) and level 65 at (1200, -800).
            if (n > StandardLevels)
                return new Vector2(-1200f + (n - StandardLevels - 1) % 5 * 600f, -200f - (n - StandardLevels - 1) / 5 * 300f);
            int row = (n - 1) / 10, col = (n - 1) % 10;
            return new Vector2(-1350f + (row % 2 == 0 ? col : 9 - col) * 300f, 900f - row * 250f);
        }

        // The map of levels: TmpMapScene on the canvas, the level buttons, the road's dots, the bubble and the counters.
        [Scene("MapScene")]
        static void MapScene()
        {
            MapCamera();
            GameObject canvas = MapUI("Canvas", null, 0f, 0f, 1920f, 1080f);
            Add<Canvas>(canvas);
            Add<AudioSource>(canvas, "clip", Clip("level_open", 1f), "playOnAwake", false);
            TmpMapScene scene = Add<TmpMapScene>(canvas);
            AudioClip hover = Clip("button_hover", 0.2f);

            GameObject map = MapUI("map", canvas, 0f, 0f, 3200f, 2600f);
            SimpleButton drag = Hover(map);
            drag.down_events.AddPersistentListener((Action)scene.pointerDown);
            drag.up_events.AddPersistentListener((Action)scene.pointerUp);
            Add<Image>(map, "sprite", MapSprite("map_background", 32, 26));

            Func<int, GameObject, bool, GameObject> level = (n, parent, active) =>
            {
                Vector2 p = LevelPosition(n);
                GameObject go = MapUI("Level_" + n, parent, p.x, p.y, 110f, 110f, active);
                Add<Image>(go);
                Button b = Add<Button>(go);
                // The button is stored as the listener's argument, so buttonClick can tell which
                // level was clicked.
                b.onClick.AddPersistentListener((Action<Button>)scene.buttonClick, b);
                SimpleButton h = Hover(go, hover);
                h.enter_events.AddPersistentListener((Action<Button>)scene.showBubble, b);
                h.exit_events.AddPersistentListener((Action)scene.hideBubble);
                // A level has a puzzle part when its number is in PuzzleLevels. Ordinary levels
                // get an empty scene name.
                Add<MapButtonConfig>(go, "HasPuzzlePart", PuzzleLevels.Contains(n), "GoToSceneName", "");
                return go;
            };
            GameObject standardHolder = UI("standard_levels", map), collectHolder = UI("collect_levels", map);
            var standard = new List<GameObject>();
            for (int n = 1; n <= StandardLevels; n++)
                standard.Add(level(n, standardHolder, true));
            var collect = new List<GameObject>();
            for (int n = StandardLevels + 1; n <= StandardLevels + CollectionLevels; n++)
                collect.Add(level(n, collectHolder, false));

            // the tournaments of the standard edition (their scenes are Level_101..Level_104), the other minigames
            // (Scenes.MiniGames) and the collector's edition's bat shooting, each opened by a level's medal
            var games = new List<MiniGame>();
            // The four tournaments use level numbers 101 to 104 and have no scene name of their
            // own.
            for (int t = 101; t <= 104; t++)
                games.Add(new MiniGame(t, "", MINIGAME_TYPE.MiniGame_Tournament));
            games.AddRange(MiniGames);
            var mini = new List<GameObject>();
            GameObject miniHolder = UI("mini_levels", map);
            for (int i = 0; i < games.Count; i++)
            {
                MiniGame m = games[i];
                // Levels above 10000 need level 55. The others need 8 + 5 × their position in the
                // combined list, so the tournaments need 8, 13, 18 and 23, and the entries from
                // MiniGames continue at 28, 33 and so on.
                int need = m.level > 10000 ? 55 : 8 + 5 * i;
                GameObject go = level(m.level, miniHolder, true);
                Set(go.GetComponent<MapButtonConfig>(), "MinimumNeedLevel", need);
                Set(go.GetComponent<MapButtonConfig>(), "MiniGameType", m.type);
                Set(go.GetComponent<MapButtonConfig>(), "IsStandardEdition", m.level < 10000);
                Set(go.GetComponent<MapButtonConfig>(), "GoToSceneName", m.scene);
                ((RectTransform)go.transform).anchoredPosition = LevelPosition(need) + new Vector2(0f, 150f);
                Add<Image>(UI("aura", go, false));
                mini.Add(go);
            }

            // the road: a Graf with four dots a level, the first on each level's button
            Func<string, int, int, Graf> road = (name, first, count) =>
            {
                var points = new List<Vector3>();
                for (int n = first; n < first + count - 1; n++)
                    for (int k = 0; k < 4; k++)
                        points.Add(Vector2.Lerp(LevelPosition(n), LevelPosition(n + 1), k / 4f));
                points.Add(LevelPosition(first + count - 1));
                return Add<Graf>(UI(name, map), "points", points);
            };
            Graf grafSE = road("path_graf", 1, StandardLevels), grafCE = road("path_graf_CE", StandardLevels + 1, CollectionLevels);
            GameObject roadSE = UI("road_SE", map), roadCE = UI("road_CE", map, false);
            GameObject dotSE = UI("point", roadSE), dotCE = UI("point", roadCE);
            Add<Image>(dotSE);
            Add<Image>(dotCE);
            // UI siblings draw in order, so moving the roads to the front of the list draws them
            // beneath the level buttons. Because road_CE is moved second, it ends up first of all.
            roadSE.transform.SetAsFirstSibling();
            roadCE.transform.SetAsFirstSibling();

            GameObject switchLevels = MapUI("SwitchLevels", map, 1400f, -1100f, 140f, 140f);
            GameObject switchButton = MapUI("SwitchButton", switchLevels, 0f, 0f, 140f, 140f);
            Add<Image>(switchButton);
            Button sw = Add<Button>(switchButton);
            sw.onClick.AddPersistentListener((Action<Button>)scene.switchButtons, sw);
            SimpleButton swHover = Hover(switchButton, hover);
            swHover.enter_events.AddPersistentListener((Action<Button>)scene.showBubble, sw);
            swHover.exit_events.AddPersistentListener((Action)scene.hideBubble);

            GameObject finger = UI("finger", map);
            Add<Image>(UI("finger_img", finger));
            Func<string, GameObject, string, GameObject> tutor = (name, parent, key) =>
            {
                // All three hints share one spot and start hidden. Their text is a %key% to be
                // replaced like the menu's texts.
                GameObject go = MapUI(name, parent, 1400f, -950f, 300f, 120f, false);
                MapText("text", go, "%" + key + "%");
                return go;
            };
            GameObject collectTutor = tutor("collect_levels_tutor", map, "map_collect_levels_tutor");
            GameObject miniTutor = tutor("minigame_tutor", map, "map_minigame_tutor");
            GameObject bonusTutor = tutor("bonus_lvl_tutor", map, "map_bonus_level_tutor");

            // the edges of the screen shift the map while the mouse is over them
            string[] zones = { "hover_left", "hover_right", "hover_top", "hover_bottom" };
            for (int i = 0; i < zones.Length; i++)
            {
                // The zones are 60-wide strips along the edges of the 1920x1080 canvas. Left and
                // right sit at x ±930, and ±930 plus half of 60 reaches the edge at ±960; top and
                // bottom sit at y ±510. The index i is passed so the scene can tell which edge is
                // involved: 0 left, 1 right, 2 top, 3 bottom.
                SimpleButton z = Hover(MapUI(zones[i], canvas, i == 0 ? -930f : i == 1 ? 930f : 0f, i == 2 ? 510f : i == 3 ? -510f : 0f,
                    i < 2 ? 60f : 1920f, i < 2 ? 1080f : 60f));
                z.enter_events.AddPersistentListener((Action<int>)scene.mouseOverHoverZone, i);
                z.exit_events.AddPersistentListener((Action<int>)scene.mouseExitHoverZone, i);
            }

            Text completeSE = MapText("complete_se", canvas), completeCE = MapText("complete_ce", canvas, "", false);
            Text anh = MapText("anh_count", canvas);
            Image dark = Add<Image>(MapUI("dark_panel", canvas, 0f, 0f, 1920f, 1080f, false), "color", Color.black);
            GameObject logo = MapUI("logo", canvas, -800f, 450f, 256f, 128f);
            Add<Image>(logo);
            Add<CLogoChange>(logo);
            GameObject menu = MapUI("menu_button", canvas, 850f, 480f, 160f, 60f);
            Add<Image>(menu);
            // "MainMenuScene" is stored as the persistent argument for moveToScene.
            Add<Button>(menu).onClick.AddPersistentListener((Action<string>)scene.moveToScene, "MainMenuScene");
            MapText("Text", menu, "%map_menu%");

            GameObject bubble = MapBubbleObject(canvas);

            // Each icon set is a pair of blank sprites named name_1 and name_2.
            Func<string, Sprite[]> icons = name => new[] { MapSprite(name + "_1"), MapSprite(name + "_2") };
            Set(scene, "map", map);
            Set(scene, "bubble", bubble);
            Set(scene, "complete_se_text", completeSE.gameObject);
            Set(scene, "complete_ce_text", completeCE.gameObject);
            Set(scene, "anh_count_text", anh);
            Set(scene, "dark_panel", dark);
            Set(scene, "collect_levels_tutor", collectTutor);
            Set(scene, "minigame_tutor", miniTutor);
            Set(scene, "bonus_lvl_tutor", bonusTutor);
            Set(scene, "standard_levels", standard);
            Set(scene, "collect_levels", collect);
            Set(scene, "mini_levels", mini);
            Set(scene, "map_positions", new List<Vector2> { new Vector2(0f, 0f), new Vector2(0f, -200f), new Vector2(0f, -500f), new Vector2(0f, -800f) });
            Set(scene, "gold_icon", icons("gold").ToList());
            Set(scene, "silver_icon", icons("silver").ToList());
            Set(scene, "bronze_icon", icons("bronze").ToList());
            Set(scene, "standard_icon", icons("open").ToList());
            Set(scene, "fingers_icon", icons("finger").ToList());
            Set(scene, "puzzle_levels", PuzzleLevels.ToList());
            Set(scene, "bonus_levels", new List<GameObject>());
            Set(scene, "finger", finger);
            Set(scene, "path_graf", grafSE.gameObject);
            Set(scene, "path_graf_CE", grafCE.gameObject);
            Set(scene, "point_template_SE", dotSE);
            Set(scene, "point_template_CE", dotCE);

            string shown = null;
            // Nothing is printed while DescribeMap returns null, and an unchanged summary is not
            // printed again.
            OnFrame(() =>
            {
                string now = DescribeMap(standard, collect, mini, roadSE, completeSE, completeCE, anh, finger, bubble);
                if (now != null && now != shown)
                    Console.WriteLine(shown = now);
            });
        }

        // MapBubble's body: the level's number, results, puzzle piece and mini-game rows, each by the name it looks up.
        static GameObject MapBubbleObject(GameObject canvas)
        {
            // The bubble starts hidden at 380x300 and holds the level rows under holder and an
            // alternative simple_holder with a single text.
            GameObject bubble = MapUI("bubble", canvas, 0f, 0f, 380f, 300f, false);
            Add<Image>(bubble);
            GameObject holder = UI("holder", bubble), simple = UI("simple_holder", bubble, false);
            MapText("simple_text", simple);
            GameObject number = UI("level_holder", holder);
            MapText("level_text", number);
            MapText("level_number", number);
            GameObject puzzle = UI("puzzle", holder);
            Add<Image>(puzzle);
            Add<Image>(UI("ok", puzzle));
            Func<string, string[], GameObject> row = (name, texts) =>
            {
                GameObject go = UI(name, holder);
                foreach (string t in texts)
                    MapText(t, go);
                return go;
            };
            row("complete_holder", new[] { "complete_prefix", "complete_count", "complete_postfix" });
            row("last_time_holder", new[] { "time_text", "time_value", "total_text", "total_value" });
            row("best_time_holder", new[] { "best_time_text", "best_time_value" });
            row("best_total_holder", new[] { "best_total_text", "best_total_value" });
            row("bats_holder", new[] { "bats_text", "bats_value" });
            row("horses_holder", new[] { "horses_text", "horses_value" });
            MapText("first_time_text", holder, "%map_first_time%");
            MapText("mini_game_name", holder);
            MapText("mini_best_title", holder, "%map_best_results%");
            return bubble;
        }

        // What the player sees on the map: the counters, each level shown with its icon, the finger and the bubble.
        static string DescribeMap(List<GameObject> standard, List<GameObject> collect, List<GameObject> mini, GameObject road,
            Text completeSE, Text completeCE, Text anh, GameObject finger, GameObject bubble)
        {
            // The summary stays null until completeSE has been given text, and also once finger
            // has been destroyed.
            if (!finger || completeSE.text == "")
                return null;
            // Only levels active in the hierarchy are listed, each with its sprite's name or "-".
            // A level is marked as the finger's when both share the same world position.
            var levels = standard.Concat(collect).Concat(mini).Where(l => l.activeInHierarchy)
                .Select(l => l.name + " " + (l.GetComponent<Image>().sprite != null ? l.GetComponent<Image>().sprite.name : "-")
                    + (l.transform.position == finger.transform.position ? " (finger)" : ""));
            // Counts the active children of the road passed in, starting with the "point"
            // template. Only the standard road is given to this method.
            int dots = road.transform.Cast<Transform>().Count(t => t.gameObject.activeSelf);
            // The standard counter is reported while it is active, and the collection counter
            // otherwise.
            string text = "  map: " + (completeSE.gameObject.activeSelf ? completeSE.text : completeCE.text) + " levels done, "
                + anh.text + " anh parts, " + dots + " road dots; " + string.Join(", ", levels);
            if (bubble.activeSelf)
                text += "\n  bubble: " + string.Join(" ", bubble.GetComponentsInChildren<Text>().Where(t => t.text != "").Select(t => t.text))
                    + (bubble.GetComponentsInChildren<Image>().Any(i => i.name == "ok") ? " (puzzle piece found)"
                        : bubble.GetComponentsInChildren<Image>().Any(i => i.name == "puzzle") ? " (puzzle piece to find)" : "");
            return text;
        }
    }
}
