/*
 * Builds level scenes in code and watches them while they run. Art caches blank sprites by name,
 * and Res and NewStage assemble resource lists and stages from them. Unit and UnitPrefab build
 * characters with their animator controller and the child objects their components look up.
 * LevelBase runs first: it creates the camera, waypoint graph, castle with unit controller, level
 * config, sounds and UI panels, and returns a Level whose handles the scene method uses while Uni
 * places each object with its stages. PlayLevel comes last and adds a per-frame observer that
 * prints changes and, with AutoPlay, clicks objects and presses Continue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using game;
using UnityEngine;
using UnityEngine.UI;
using Anim = UnityEngine.RuntimeAnimatorController;

namespace Example
{
    // A level scene as its scene file holds it: the level's singletons and UI, the waypoint graph, the worker prefab
    // and the objects with their stages. Level_1 is a small level; later parts add their objects to levels of their own.
    public static partial class Scenes
    {
        /// <summary>
        /// Static, so a sprite built once for a name is reused by every scene built later in the
        /// same run.
        /// </summary>
        static readonly Dictionary<string, Sprite> art = new Dictionary<string, Sprite>();

        /// <summary>A blank placeholder picture; the same name gives the same sprite (resources are keyed by sprite).</summary>
        public static Sprite Art(string name, int size = 64)
        {
            Sprite s;
            // Only the first call for a name creates the texture, so the first size wins:
            // Art("hero", 128) after Art("hero") returns the 64x64 sprite.
            if (!art.TryGetValue(name, out s))
                art[name] = s = Sprite.Create(new Texture2D(size, size) { name = name }, new Rect(0, 0, size, size), new Vector2(0.5f, 0.5f));
            return s;
        }

        /// <summary>
        /// Each getter returns the one cached sprite for its name, so two reads of Wood give the
        /// same key.
        /// </summary>
        public static Sprite Food { get { return Art("food"); } }
        public static Sprite Wood { get { return Art("wood"); } }
        public static Sprite Gold { get { return Art("gold"); } }
        public static Sprite Mana { get { return Art("mana"); } }

        /// <summary>
        /// Takes alternating sprite and count arguments. Res(Wood, 10, Food, 5) adds two entries,
        /// and Res() gives an empty list. The loop bound ignores a trailing unpaired argument, and
        /// an argument of the wrong type makes its cast throw.
        /// </summary>
        public static ResourceList Res(params object[] spriteCounts)
        {
            var r = new ResourceList();
            for (int i = 0; i + 1 < spriteCounts.Length; i += 2)
                r.AddResource((Sprite)spriteCounts[i], (int)spriteCounts[i + 1]);
            return r;
        }

        /// <summary>
        /// Fills a stage's need, income and immediately flag, and turns each listed worker type
        /// into a StageNeedWorker that plays "work". With no types listed, as for Level_1's well,
        /// Workers is an empty array.
        /// </summary>
        public static Stage NewStage(string name, ResourceList need, ResourceList income, bool immediately, float workTime, params E_PEOPLE_TYPE[] workers)
        {
            var s = new Stage { StageName = name, WorkTime = workTime };
            s.Need.Resources = need;
            s.Incom.Resources = income;
            s.Incom.immediately = immediately;
            s.Workers = Array.ConvertAll(workers, w => new StageNeedWorker { workerType = w, Animation = "work" });
            return s;
        }

        /// <summary>The worker's animator controller: layer 0 is the worker's task, layer 1 its body animation.</summary>
        public static Anim WorkerController()
        {
            // Ten task states go on the default layer and six body states on layer 1, each given
            // the same values 1f and true.
            var c = new Anim();
            foreach (string s in new[] { "InHome", "RunTo", "Work", "GoBack", "GoBackWithBag", "PanickGoHome", "PauseWait", "Fight", "Dance", "RunToFight" })
                c.AddState(s, 1f, true);
            foreach (string s in new[] { "empty", "idle1", "idle", "military_idle", "work", "captive" })
                c.AddState(s, 1f, true, 1);
            c.AddTransition(null, "RunTo", -1, Anim.Trigger("GoToWork"));
            c.AddTransition(null, "RunToFight", -1, Anim.Trigger("GoToFight"));
            c.AddTransition("RunTo", "Work", -1, Anim.Trigger("Arived"));
            c.AddTransition("Work", "GoBack", -1, Anim.Trigger("FinishWork"));
            c.AddTransition(null, "GoBackWithBag", -1, Anim.Trigger("FinishWorkWithBag"));
            c.AddTransition(null, "GoBack", -1, Anim.Trigger("ResetTask"));
            c.AddTransition(null, "InHome", -1, Anim.Trigger("ArivedHome"));
            c.AddTransition(null, "PanickGoHome", -1, Anim.Trigger("EnemyFree"));
            c.AddTransition(null, "PauseWait", -1, Anim.Trigger("PauseWait"));
            c.AddTransition(null, "Fight", -1, Anim.Trigger("Fight"));
            c.AddTransition(null, "GoBack", -1, Anim.Trigger("StopFight"));
            c.AddTransition(null, "Dance", -1, Anim.Trigger("Win"));
            c.AddTransition(null, "empty", -1, Anim.Trigger("ResetWorkingLayer"));
            // a warrior runs to his enemy, and after the fight comes back to his work
            c.AddState("RunToFight", 1f, true);
            c.AddTransition(null, "RunToFight", -1, Anim.Trigger("GoToFight"));
            c.AddTransition("GoBack", "Work", -1, Anim.Trigger("Arived"));
            return c;
        }

        /// <summary>A unit prefab (worker, mercenary...) as its prefab asset holds it.</summary>
        public static T UnitPrefab<T>(string name, E_PEOPLE_TYPE type, Sprite counter) where T : CWorker
        {
            // Builds the same object as Unit and passes it through Host.Prefab. LevelBase uses
            // this for the worker handed to the unit controller, while Level_1 places its hero
            // with Unit directly.
            return Host.Prefab(Unit<T>(name, type, counter));
        }

        /// <summary>A unit (worker, hero, wife, dog...) with the children its scripts look up.</summary>
        public static T Unit<T>(string name, E_PEOPLE_TYPE type, Sprite counter) where T : CWorker
        {
            GameObject unit = Obj(name);
            Add<SpriteRenderer>(unit, "sprite", counter);
            GameObject image = Obj("image", unit);
            Add<SpriteRenderer>(image);
            Add<Animator>(image, "runtimeAnimatorController", WorkerController());
            Material skin = new Material(Shader.Find("Custom/Outlined")) { name = "worker_material" };
            Add<SkinnedMeshRenderer>(Obj("body", image), "sharedMaterial", skin, "sharedMaterials", new[] { skin });
            foreach (string effect in new[] { "contusion", "scary_particle", "slow_particle", "shield", "invisible_particle" })
                Obj(effect, unit, false);
            Add<BoxCollider>(Obj("radar_zone", unit), "size", new Vector3(2f, 2f, 10f));
            GameObject sound = Obj("sound", unit);
            Add<AudioSource>(sound, "playOnAwake", false);
            Add<SoundActivator>(sound);
            GameObject timing = UI("timing", unit);
            Add<Slider>(timing);
            // T is added last, after every child object, the sound source and the slider already
            // exist. It gets a walk speed of 2 and an invisible timer of zero.
            return Add<T>(unit, "unit_type", type, "walk_speed", 2f, "invisible_timer", 0f);
        }

        /// <summary>
        /// The handles LevelBase returns, so the scene method can attach objects, helpers and the
        /// observer to the parts it built.
        /// </summary>
        public class Level
        {
            public GameObject root;
            public CLevelController controller;
            public CLevelConfig config;
            public Graf graf;
            public GameObject canvas;
            public CUnitController units;
        }

        /// <summary>The level's singletons, UI and waypoints; the objects are added by the caller.</summary>
        public static Level LevelBase(Vector3[] points, int[] edges, Vector3 home, int workers, ResourceList stock, params CObective[] objectives)
        {
            var level = new Level();
            GameObject camera = Obj("Main Camera");
            // The tag makes this the camera that Camera.main returns. An orthographic size of 8 is
            // half of a 16-unit view height, which covers Level_1's points from y = -6 to 6.
            camera.tag = "MainCamera";
            camera.transform.position = new Vector3(0f, 0f, -50f);
            Add<Camera>(camera, "orthographicSize", 8f);

            GameObject ways = Obj("Waypoints");
            level.graf = Add<Graf>(ways, "points", new List<Vector3>(points));
            // Edges arrive as pairs of indexes into points. Level_1 passes 22 numbers, which give
            // 11 edges such as 0–3 and 3–6. An odd trailing number is dropped, and the indexes are
            // not checked here.
            for (int i = 0; i + 1 < edges.Length; i += 2)
                level.graf.edges.Add(new Edge(edges[i], edges[i + 1]));
            Add<CWaypoins>(ways);

            GameObject castle = Obj("Castle");
            castle.transform.position = home;
            // Income is shown one unit above the castle, which stands at the home point passed in:
            // (0, -6) in Level_1.
            Obj("income_pos", castle).transform.localPosition = new Vector3(0f, 1f, 0f);
            GameObject teleport = Obj("teleport");
            Add<Animator>(teleport, "runtimeAnimatorController", new Anim().AddState("idle").AddState("blast"));
            // The worker and the teleport are both handed over through Host.Prefab, under the
            // member names as written, WorkerPrefrab included.
            level.units = Add<CUnitController>(castle, "WorkerPrefrab", UnitPrefab<CWorker>("worker", E_PEOPLE_TYPE.E_WORKER, Art("worker")),
                "teleport_prefab", Host.Prefab(teleport));

            level.root = Obj("Level");
            // A new list copies the objectives passed in.
            level.config = Add<CLevelConfig>(level.root, "start_worker_count", workers, "start_resorce", stock,
                "objectives", new List<CObective>(objectives), "music", LEVEL_MUSIC_TYPE.MUSIC0);
            Add<LevelSounds>(level.root, "castle_door", Clip("castle_door"), "scary_worker", Clip("scary_worker"), "go_to_work", Clip("go_to_work"),
                "add_worker", Clip("add_worker"), "add_mercenary", Clip("add_mercenary"), "shot", Clip("shot"), "bell", Clip("bell"));
            Add<CInGameAwards>(level.root);

            // the level's UI
            level.canvas = UI("Canvas");
            Add<Canvas>(level.canvas);
            ((RectTransform)level.canvas.transform).sizeDelta = new Vector2(1920f, 1080f);
            // The same four cached sprites that Res uses mark the base resources. PlayLevel
            // reports only those stock entries that ResourceList.isBase accepts.
            level.controller = Add<CLevelController>(UI("LevelController", level.canvas), "base_resources", new[] { Food, Wood, Gold, Mana });
            level.controller.Bubble = BubbleUI(level.canvas);
            GameObject circle = Obj("hit_circle");
            Add<SpriteRenderer>(Obj("red", circle));
            Add<SpriteRenderer>(Obj("green", circle));
            level.controller.hit_circle = Add<HitCircle>(level.root, "circle", Host.Prefab(circle));
            level.controller.objectivesController = ObjectivesUI(level.canvas);
            level.controller.level_result = ResultUI(level.canvas);
            // The result panel is also listed among the controller's ui_panels.
            level.controller.ui_panels.Add(level.controller.level_result.gameObject);
            GameObject income = UI("income_text", level.canvas, false);
            Add<Text>(income);
            Add<Image>(UI("icon", income));
            level.controller.income_text = Add<CIncomeText>(income);
            TimingUI(level.canvas);
            // what every level holds (LevelUI.cs): the in-game menu, the cheats and, on a level of PuzzleLevels, a puzzle piece
            InGameMenuUI(level);
            Cheats(level);
            // Reads the level number from the active scene's name: "Level_1" loses its
            // six-character prefix and parses to 1. A scene name that is not Level_ followed by a
            // whole number makes this throw, so LevelBase only works in such scenes. For Level_1,
            // the piece would sit at home plus (2, 1.5), which is (2, -4.5).
            if (PuzzleLevels.Contains(int.Parse(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.Substring("Level_".Length))))
                PuzzlePiece(level, home + new Vector3(2f, 1.5f, 0f));
            return level;
        }

        /// <summary>
        /// Builds the resource bubble: a title, a need row of four red slots between a need text
        /// and a postfix text, an income row of four white slots, and empty now and after rows.
        /// </summary>
        static CBubble BubbleUI(GameObject canvas)
        {
            GameObject bubble = UI("bubble", canvas);
            ((RectTransform)bubble.transform).sizeDelta = new Vector2(300f, 200f);
            Text title = Add<Text>(UI("title", bubble));
            GameObject need = UI("need_row", bubble);
            Add<Text>(UI("need_text", need));
            Slots(need, 4, Color.red);
            Add<Text>(UI("postfix_text", need));
            GameObject incomeRow = UI("income_row", bubble);
            Add<Text>(UI("income_text", incomeRow));
            Slots(incomeRow, 4, Color.white);
            return Add<CBubble>(bubble, "bubble", bubble, "Title", title, "NeedRow", need, "IncomeRow", incomeRow,
                "NowRow", UI("now_row", bubble), "AfterRow", UI("after_row", bubble));
        }

        /// <summary>
        /// Makes count slots named slot0 onward, each with an icon image and a count text in the
        /// given color.
        /// </summary>
        static void Slots(GameObject row, int count, Color color)
        {
            for (int i = 0; i < count; i++)
            {
                GameObject slot = UI("slot" + i, row);
                Add<Image>(UI("icon", slot));
                Add<Text>(UI("count", slot), "color", color);
            }
        }

        /// <summary>
        /// Builds only one task text, and the objective bubble starts hidden.
        /// </summary>
        static CObjectivesController ObjectivesUI(GameObject canvas)
        {
            GameObject panel = UI("objectives", canvas);
            Text task = Add<Text>(UI("task", panel));
            GameObject bubble = UI("objective_bubble", panel, false);
            Add<Text>(UI("text", bubble));
            return Add<CObjectivesController>(panel, "task_texts", new List<Text> { task }, "bubble", bubble);
        }

        static CLevelResult ResultUI(GameObject canvas)
        {
            GameObject panel = UI("result_panel", canvas, false);
            var medals = new List<Image>();
            // Medals are built in gold, silver, bronze order, each with its image disabled.
            foreach (string m in new[] { "gold_medal", "silver_medal", "bronze_medal" })
                medals.Add(Add<Image>(UI(m, panel), "enabled", false));
            CLevelResult result = Add<CLevelResult>(panel, "title", Add<Text>(UI("title", panel), "text", "%Level_Complete%"),
                "total_text", Add<Text>(UI("total_text", panel)), "time_text", Add<Text>(UI("time_text", panel)),
                "resources_text", Add<Text>(UI("resources_text", panel)), "buildings_text", Add<Text>(UI("buildings_text", panel)),
                "medals", medals);
            // PlayLevel finds this button by the name continue_button under the result panel, so
            // renaming it stops the automatic Continue.
            Button next = Add<Button>(UI("continue_button", panel));
            next.onClick.AddPersistentListener(new Action(result.continueButtonPress));
            return result;
        }

        static void TimingUI(GameObject canvas)
        {
            GameObject bar = UI("timing", canvas);
            // One controller with idle and fall states is shared by the gold and silver stars.
            var fall = new Anim().AddState("idle").AddState("fall");
            GameObject goldStar = UI("gold_star", bar), silverStar = UI("silver_star", bar);
            Add<Animator>(goldStar, "runtimeAnimatorController", fall);
            Add<Animator>(silverStar, "runtimeAnimatorController", fall);
            // The sun and dust particle objects, like the darkness sprite, are created as scene
            // objects outside the canvas.
            GameObject sun = Obj("super_sun"), dust = Obj("super_dust");
            Add<ParticleSystem>(sun);
            Add<ParticleSystem>(dust);
            Add<CLevelTiming>(bar, "gold_image", WithImage(UI("gold", bar)), "silver_image", WithImage(UI("silver", bar)),
                "bronze_image", WithImage(UI("bronze", bar)), "freeze_image", Add<Image>(UI("freeze", bar)), "freeze_icon", UI("freeze_icon", bar, false),
                "gold_star_image", goldStar, "silver_star_image", silverStar, "darkness", Add<SpriteRenderer>(Obj("darkness")),
                "day_image", Add<Image>(UI("day", bar)), "night_image", Add<Image>(UI("night", bar)), "drought_image", Add<Image>(UI("drought", bar)),
                "dust_image", Add<Image>(UI("dust", bar)), "day_timer", Add<Image>(UI("day_timer", bar)), "super_sun", sun, "super_dust", dust);
        }

        /// <summary>
        /// Returns the object rather than its Image, because gold_image, silver_image and
        /// bronze_image take the object, while freeze_image and the others receive the Image
        /// itself.
        /// </summary>
        static GameObject WithImage(GameObject go)
        {
            Add<Image>(go);
            return go;
        }

        /// <summary>An object of the level with its stages, as the scene holds it; markers for each worker slot.</summary>
        public static CUniversalObject Uni(string name, string title, Vector3 position, params Stage[] stages)
        {
            GameObject go = Obj(name);
            go.transform.position = position;
            Add<BoxCollider2D>(go, "size", new Vector2(2f, 2f));
            GameObject image = Obj("main_image", go);
            // Each object's picture is the cached sprite of its own name, so objects with
            // different names get different placeholders.
            Add<SpriteRenderer>(image, "sprite", Art(name), "sharedMaterial", new Material((Shader)null) { name = "hit_material" });
            Add<HitImage>(image);
            // Builds one marker per worker slot of the busiest stage, never fewer than one. The
            // bridge's two-worker stage gives marker_V and marker_V1, and the well, with no
            // workers, still gets marker_V.
            int slots = 1;
            foreach (Stage s in stages)
                slots = Math.Max(slots, s.Workers.Length);
            for (int i = 0; i < slots; i++)
                Add<SpriteRenderer>(Obj(i == 0 ? "marker_V" : "marker_V" + i, go), "enabled", false);
            Add<Slider>(UI("timing", go));
            Obj("hit_template", go);
            // The stages go into the object's config in the order given.
            return Add<CUniversalObject>(go, "Name", name, "nameTitle", title, "config", new CObjectConfig { arr_stage = stages });
        }

        /// <summary>Set by the example's --play: the host plays the level as a player would.</summary>
        public static bool AutoPlay;

        // Prints what the player sees change (stages, stock, the result); with AutoPlay, every second it clicks the
        // first unfinished object that the stock pays for and no worker is on, and at the end presses Continue.
        static void PlayLevel(Level level)
        {
            // Keeps the last stage seen for each object. An object's first sighting is only
            // recorded, so stages print when they change, not at start.
            var stages = new Dictionary<CUniversalObject, int>();
            string stock = null;
            // The first automatic step comes one second after the observer starts, and later steps
            // come at most once per second.
            float next = Time.time + 1f;
            bool shown = false;
            // Tracks the time while the result panel is hidden, so the result line prints once,
            // about two seconds after the panel appears.
            float resultAt = 0f;
            OnFrame(() =>
            {
                CLevelController lc = level.controller;
                // Does nothing until the controller exists and has registered objects.
                if (!lc || lc.objects_list.Count == 0)
                    return;
                foreach (CUniversalObject o in lc.objects_list)
                {
                    int was;
                    if (stages.TryGetValue(o, out was) && was != o.config.current_stage)
                        Console.WriteLine("  " + o.Name + ": stage " + o.config.current_stage);
                    stages[o] = o.config.current_stage;
                }
                string now = string.Join(", ", lc.resource.Where(p => ResourceList.isBase(p.Key)).Select(p => p.Key.name + " " + p.Value));
                if (now != stock)
                    Console.WriteLine("  stock: " + (stock = now));
                if (!lc.level_result.gameObject.activeSelf)
                    resultAt = Time.time;
                else if (!shown && Time.time > resultAt + 2f)
                {
                    shown = true;
                    CLevelResult r = lc.level_result;
                    Console.WriteLine("  result: " + string.Join("; ", new[] { r.time_text.text, r.resources_text.text, r.buildings_text.text, r.total_text.text })
                        + "; medal " + CLevelTiming.Instance.medal);
                }
                // Without AutoPlay the observer only prints.
                if (!AutoPlay || Time.time < next)
                    return;
                next = Time.time + 1f;
                if (shown)
                {
                    // Once the result has been printed, each later step presses Continue through
                    // the button's onClick.
                    lc.level_result.transform.Find("continue_button").GetComponent<Button>().onClick.Invoke();
                    return;
                }
                // Takes the first object in objects_list order that meets every condition: its
                // current stage exists and may be pressed, its collider is on, its marker state is
                // 0 and it is not working. Its stage must also need no E_TIME worker, the stock
                // must cover its need, and a worker must be able to reach its place. If none
                // qualifies, nothing is clicked this second.
                CUniversalObject target = lc.objects_list.FirstOrDefault(o => o.config.getCurrentStage() != null && !o.config.getCurrentStage().not_press && o.GetComponent<Collider2D>().enabled && o.getVMarkerState() == 0
                    && !o.is_working_now && o.config.getCurrentStage().Workers.All(w => w.workerType != E_PEOPLE_TYPE.E_TIME)
                    && lc.EnoughResources(o.config.getCurrentStage().Need.Resources) && CUnitController.Instance.UnitCanCome(o.place_pos, E_PEOPLE_TYPE.E_WORKER));
                if (target)
                {
                    Console.WriteLine("  click: " + target.Name);
                    // Hover comes before release, the order a pointer would send them, and both
                    // reach the object's components through SendMessage.
                    target.SendMessage("OnMouseEnter");
                    target.SendMessage("OnMouseUp");
                }
            });
        }

        // Level 1: the castle at the bottom, a tree, a field, a gold mine behind stones that block the short road,
        // a chest (with a sandglass) that only that road reaches, and a bridge built step by step. The long road to the mine
        // goes round by the field. Its menus and helpers are in LevelUI.cs.
        [Scene("Level_1")]
        static void Level_1()
        {
            // Index trace: the castle stands at point 0. The short road is 0–3–6–7 through the
            // stones at point 6, and the chest near point 10 is reached only from 6. The long road
            // 3–5–8–7 passes the field near point 5. Point 4 lies by the tree, and 4–9 leads to
            // the bridge.
            var points = new[]
            {
                new Vector3(0f, -6f, 0f), new Vector3(1f, -6f, 0f), new Vector3(-1f, -6f, 0f), new Vector3(0f, -3f, 0f),
                new Vector3(-5f, -3f, 0f), new Vector3(5f, -3f, 0f), new Vector3(0f, 1f, 0f), new Vector3(0f, 5f, 0f),
                new Vector3(6f, 3f, 0f), new Vector3(-5f, 2f, 0f), new Vector3(3f, 1f, 0f)
            };
            int[] edges = { 0, 1, 0, 2, 0, 3, 3, 4, 3, 5, 3, 6, 6, 7, 5, 8, 8, 7, 4, 9, 6, 10 };
            // Starts with two workers, 10 food and 5 wood; the 5 wood is exactly what the field's
            // first stage needs.
            Level level = LevelBase(points, edges, points[0], 2, Res(Food, 10, Wood, 5, Gold, 0, Mana, 0),
                new CObective { object_name = "gold_mine", object_stage = -1, need_count = 1, dict_text = "objective_gold_mine" },
                new CObective { object_name = "bridge", object_stage = -1, need_count = 1, dict_text = "objective_bridge" });

            // The tree gives 10 wood, waits 5 seconds in a time stage, then gives 10 more.
            CUniversalObject tree = Uni("tree", "tree_title", new Vector3(-6f, -3f, 0f),
                NewStage("stage1", Res(), Res(Wood, 10), false, 2f, E_PEOPLE_TYPE.E_WORKER),
                NewStage("grow", Res(), Res(), false, 5f, E_PEOPLE_TYPE.E_TIME),
                NewStage("stage2", Res(), Res(Wood, 10), false, 2f, E_PEOPLE_TYPE.E_WORKER));
            CUniversalObject field = Uni("field", "field_title", new Vector3(6f, -3f, 0f),
                NewStage("stage1", Res(Wood, 5), Res(Food, 10), true, 2f, E_PEOPLE_TYPE.E_WORKER),
                NewStage("cooldown", Res(), Res(), false, 5f, E_PEOPLE_TYPE.E_TIME),
                NewStage("stage2", Res(), Res(Food, 10), false, 2f, E_PEOPLE_TYPE.E_WORKER));
            // The stones cost 5 food and are flagged as a danger stage.
            Stage stones = NewStage("stage1", Res(Food, 5), Res(), true, 2f, E_PEOPLE_TYPE.E_WORKER);
            stones.danger = true;
            Uni("stones", "stones_title", new Vector3(0f, 1f, 0f), stones);
            // The mine needs 10 wood and 5 food and yields 20 gold.
            Uni("gold_mine", "gold_mine_title", new Vector3(0f, 6f, 0f),
                NewStage("stage1", Res(Wood, 10, Food, 5), Res(Gold, 20), false, 3f, E_PEOPLE_TYPE.E_WORKER));
            Uni("chest", "chest_title", new Vector3(3.5f, 1f, 0f),
                NewStage("default_stage", Res(), Res(Gold, 10, Sandglass, 1), true, 1f, E_PEOPLE_TYPE.E_WORKER));
            // Two worker slots work in parallel with a work time of zero, and NeedStepByStep
            // carries the wood price of 10.
            Stage build = NewStage("stage1", Res(), Res(), true, 0f, E_PEOPLE_TYPE.E_WORKER, E_PEOPLE_TYPE.E_WORKER);
            build.isPapallelWorks = true;
            CUniversalObject bridge = Uni("bridge", "bridge_title", new Vector3(-5f, 3f, 0f), build);
            Add<NeedStepByStep>(bridge.gameObject, "resource", Wood, "price", 10f, "icons", new List<SpriteRenderer>());
            // With no worker types, the well's Workers array is empty, which passes PlayLevel's
            // E_TIME check.
            CUniversalObject well = Uni("well", "well_title", new Vector3(-1.5f, -3f, 0f), NewStage("stage1", Res(), Res(Mana, 5), true, 0f));
            // The hero starts at the castle point.
            CHero hero = Unit<CHero>("hero", E_PEOPLE_TYPE.E_HERO, Art("hero"));
            hero.transform.position = points[0];
            Level1Helpers(level, field, tree, well);
            // The observer is attached last, after every object, the hero and the helpers exist.
            PlayLevel(level);
        }
    }
}
