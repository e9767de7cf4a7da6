/*
 * Builds the Level_2 scene in code. A road graph, starting resources and four objectives go to
 * LevelBase, then each object is made by Uni from one or more stages and joined to game components
 * through persistent listeners on stage events. Small helpers shape that work: Work and Timer make
 * stages, End fetches a stage's end event, and Loop turns a stage's end back to stage 1. Raised
 * and WorksInside assemble the upgradeable buildings and the building with workers inside. Once
 * every object exists, PlayLevel runs the level, and WatchLevel2 registers a per-frame callback
 * that prints each watched value only when it changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using game;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Anim = UnityEngine.RuntimeAnimatorController;

namespace Example
{
    // Level 2: the level's buildings and unit helpers, each joined to the level as its scene wires it: stage interactions
    // call the helpers, buttons on the buildings' canvases call the buildings. A skeleton walks the north road.
    public static partial class Scenes
    {
        /// <summary>An event wired in the scene to a method, with the argument the scene gives it, if any.</summary>
        static void Wire(UnityEventBase e, Delegate call, object argument = null)
        {
            // A null argument picks the overload without a value, so listeners that take no
            // parameter are registered bare; a listener can therefore never be given null as a
            // real argument.
            if (argument == null)
                e.AddPersistentListener(call);
            else
                e.AddPersistentListener(call, argument);
        }

        /// <summary>The stage ends by coming back to the first stage (the scene sets the object's NextStage to 1).</summary>
        static void Loop(CUniversalObject o, int stage)
        {
            // Stages are numbered from 1 here but stored from index 0, so Loop(o, 2) reads
            // arr_stage[1]; a stage of 0, or one past the array's length, throws.
            Then(o.config.arr_stage[stage - 1], o, 1);
        }

        /// <summary>
        /// The end event of the 1-based stage, where most wiring below hangs its actions; for
        /// example, End(tree, 2) is the tree's grow timer ending.
        /// </summary>
        static UnityEvent End(CUniversalObject o, int stage) { return o.config.arr_stage[stage - 1].interaction.EndInteraction; }

        static Stage Work(string name, float time, ResourceList need = null, ResourceList income = null, bool immediately = true, E_PEOPLE_TYPE worker = E_PEOPLE_TYPE.E_WORKER)
        {
            // A null need or income becomes an empty Res(), so a stage never holds a null list.
            // With only a name and time, a stage takes nothing, gives nothing, starts immediately
            // and wants a plain worker.
            return NewStage(name, need ?? Res(), income ?? Res(), immediately, time, worker);
        }

        /// <summary>
        /// A timer stage wants an E_TIME worker and passes false for immediately. The tree's
        /// regrowth, the altars' active stages and the volcano use it.
        /// </summary>
        static Stage Timer(string name, float time) { return NewStage(name, Res(), Res(), false, time, E_PEOPLE_TYPE.E_TIME); }

        static GameObject Canvas(GameObject parent, string name = "canvas")
        {
            // The object is made by UI and then given a Canvas, so the buttons built under it by
            // BuildingButton have a canvas parent.
            GameObject canvas = UI(name, parent);
            Add<Canvas>(canvas);
            return canvas;
        }

        static Button BuildingButton(GameObject canvas, string name, string title)
        {
            // The children must stay named "image" and "marker": the mill places look them up with
            // transform.Find, and so does the tent for "image". Renaming them here makes those
            // lookups return null.
            GameObject go = UI(name, canvas);
            Button b = Add<Button>(go);
            Add<Image>(UI("image", go), "color", CommonIncludes.ConvertColor(160, 160, 160, 180));
            // The marker image starts disabled, while the plain image gets a grey colour with
            // partial alpha.
            Add<Image>(UI("marker", go), "enabled", false);
            Add<ButtonBubble>(go, "title", title);
            return b;
        }

        /// <summary>A building whose workers work inside it (YankeeBuilding), wired as a scene wires it: each work place's button sends
        /// or calls back its worker (a right click shows the way) and shows its bubble while the pointer is on it, and the storage
        /// where the others bring their bags of the building's resource queues each bag.</summary>
        static YankeeBuilding WorksInside(GameObject building, Sprite resource, List<WorkerPlaceInBuilding> places, Vector3 storagePosition)
        {
            // The storage is a separate object with one 0.5 s plain work stage. Its Collider2D is
            // turned off here, and the YankeeBuilding receives it as helper_object.
            CUniversalObject storage = Uni(building.name + "_storage", building.name + "_title", storagePosition, Work("stage1", 0.5f));
            storage.GetComponent<Collider2D>().enabled = false;
            // work_animations starts as an empty list; the work places come from the caller, each
            // already holding its own object, button and star.
            YankeeBuilding yankee = Add<YankeeBuilding>(building, "resource", resource, "helper_object", storage, "workplaces", places,
                "work_animations", new List<GameObject>());
            // Because the storage stage loops, every finished 0.5 s work fires addProductToQueue
            // once, so each bag brought adds one product to the queue.
            Wire(End(storage, 1), new Action(yankee.addProductToQueue));
            Loop(storage, 1);
            foreach (WorkerPlaceInBuilding p in places)
            {
                // The button itself is the persistent argument, so the one shared buttonPress
                // method receives which place's button fired; the right click is wired the same
                // way through the button's ButtonBubble.
                Wire(p.button.onClick, new Action<Button>(yankee.buttonPress), p.button);
                ButtonBubble bubble = p.button.GetComponent<ButtonBubble>();
                Wire(bubble.right_click, new Action<Button>(yankee.buttonRightClick), p.button);
                // Hover is handled with an EventTrigger on the button's object: PointerEnter shows
                // the bubble and PointerExit hides it, and both entries are appended to that
                // trigger's list.
                var enter = new EventTrigger.Entry { eventID = EventTriggerType.PointerEnter };
                var exit = new EventTrigger.Entry { eventID = EventTriggerType.PointerExit };
                Wire(enter.callback, new Action(bubble.showBubble));
                Wire(exit.callback, new Action(bubble.hideBibble));
                Add<EventTrigger>(p.button.gameObject).triggers.AddRange(new[] { enter, exit });
            }
            return yankee;
        }

        static List<Sprite> Frames(string name, int count)
        {
            // Sprite names are the base name plus an index from 0: Frames("mill", 2) asks Art for
            // mill0 and mill1, and Frames("dam_stone", 3) asks for dam_stone0 to dam_stone2.
            return Enumerable.Range(0, count).Select(i => Art(name + i)).ToList();
        }

        /// <summary>A building raised and upgraded by its "build" stage, which loops: its picture's frames follow that stage,
        /// with its indicator and its exclamation.</summary>
        static CUniversalObject Raised(string name, Vector3 position, int frames, params Stage[] stages)
        {
            CUniversalObject o = Uni(name, name + "_title", position, stages);
            Loop(o, 1);
            // The frames go on the "main_image" child, and that child must exist on the object Uni
            // built, or Find returns null and the call throws.
            CImageHolder image = Add<CImageHolder>(o.transform.Find("main_image").gameObject, "Sprites", Frames(name, frames));
            // The picture refreshes when stage 1 starts, not when it ends.
            Wire(o.config.arr_stage[0].interaction.StartInteraction, new Action(image.uniObjectUpdate));
            GameObject indicator = Obj("indicator", o.gameObject);
            // Under the indicator, up_image starts disabled and build_image starts enabled.
            Add<SpriteRenderer>(Obj("up_image", indicator), "enabled", false);
            Add<SpriteRenderer>(Obj("build_image", indicator));
            Add<Exclamation>(o.gameObject);
            return o;
        }

        [Scene("Level_2")]
        static void Level_2()
        {
            // Road points, indexed as the side notes show; point 0 is also where the hero stands
            // and the value passed to LevelBase.
            var points = new[]
            {
                new Vector3(0f, -6f, 0f), new Vector3(1f, -6f, 0f), new Vector3(-1f, -6f, 0f), new Vector3(0f, -3f, 0f),     // 0-3 castle, hub
                new Vector3(-5f, -3f, 0f), new Vector3(5f, -3f, 0f), new Vector3(0f, 1f, 0f), new Vector3(0f, 5f, 0f),      // 4-7
                new Vector3(-5f, 1f, 0f), new Vector3(5f, 1f, 0f), new Vector3(-10f, -3f, 0f), new Vector3(10f, -3f, 0f),   // 8-11
                new Vector3(-6f, 8f, 0f), new Vector3(6f, 8f, 0f), new Vector3(0f, 8f, 0f), new Vector3(-8f, 5f, 0f),       // 12-15
                new Vector3(8f, 5f, 0f)                                                                                       // 16
            };
            // Read as 16 pairs of point indexes: 0–1, 0–2, 0–3, 3–4, 3–5, 3–6, 6–7, 4–8, 5–9,
            // 4–10, 5–11, 7–14, 14–12, 14–13, 8–15 and 9–16. Points 12 and 13, the skeleton's path
            // ends, both join the graph only through 14.
            int[] edges = { 0, 1, 0, 2, 0, 3, 3, 4, 3, 5, 3, 6, 6, 7, 4, 8, 5, 9, 4, 10, 5, 11, 7, 14, 14, 12, 14, 13, 8, 15, 9, 16 };
            // Each of these sprites is shared: trapGoal also goes to the Trap, flagGoal to the
            // MarkerCounter, and millGoal to the mill's UpgradeBuilding as max_upgr_objective.
            // Those components and the objectives therefore refer to the same sprite objects.
            Sprite trapGoal = Art("trap_objective", 1), flagGoal = Art("flag_objective", 1), millGoal = Art("mill_max_objective", 1);
            // The gate objective finds its object by the name "gate", which must match the name
            // given to Uni for the gate further down.
            Level level = LevelBase(points, edges, points[0], 3, Res(Food, 40, Wood, 60, Gold, 0, Mana, 30),
                new CObective { inventory_name = trapGoal, need_count = 1, dict_text = "objective_trap" },
                new CObective { inventory_name = flagGoal, need_count = 1, dict_text = "objective_flag" },
                new CObective { object_name = "gate", object_stage = -1, need_count = 1, dict_text = "objective_gate" },
                new CObective { inventory_name = millGoal, need_count = 1, dict_text = "objective_mill" });
            // Both counts are 2, the same as the number of UpgradeConfig entries the tower and the
            // mill each get below.
            Set(level.config, "tower_upgrade_count", 2);
            Set(level.config, "food_upgrade_count", 2);
            // The unit under this exact name, spelled as it stands, is handed to the hut's
            // AddWorker.
            CWorker workerPrefab = Get<CWorker>(level.units, "WorkerPrefrab");

            // the hero: Moses' animations call AnimationHelper (sound, turn, end: home, tools put away)
            CHero hero = Unit<CHero>("hero", E_PEOPLE_TYPE.E_HERO, Art("hero"));
            hero.transform.position = points[0];
            GameObject heroImage = hero.transform.Find("image").gameObject;
            GameObject staff = Obj("staff", heroImage, false);
            Add<AudioSource>(heroImage, "playOnAwake", false);
            Add<AnimationHelper>(heroImage, "AudioClips", new[] { Clip("staff_strike") });
            Add<ToolsActivator>(heroImage, "tools", new[] { staff });
            // The strike state lasts 1 s. Its events fall at 0, 0.3 and 1, so AnimationEnd sits at
            // the state's last moment. The FinishAnimation trigger leads from any state (null)
            // back to idle1.
            heroImage.GetComponent<Animator>().runtimeAnimatorController.AddState("strike", 1f, false, 1)
                .AddEvent("strike", 0f, "StartSound", 0).AddEvent("strike", 0.3f, "RotationTo", 90f).AddEvent("strike", 1f, "AnimationEnd")
                .AddTransition(null, "idle1", -1, Anim.Trigger("FinishAnimation"));
            // Only the hero can work the rock: 3 s of work for 10 Mana, with no cost.
            CUniversalObject rock = Uni("spring_rock", "spring_rock_title", new Vector3(1.5f, 4f, 0f),
                Work("stage1", 3f, null, Res(Mana, 10), true, E_PEOPLE_TYPE.E_HERO));
            // The animation name must match the "strike" state added to the hero's controller
            // above. Workers[0] throws if the stage has no worker slot.
            rock.config.arr_stage[0].Workers[0].Animation = "strike";
            // The staff, created hidden, is shown when the rock's work starts.
            Wire(rock.config.arr_stage[0].interaction.StartInteraction, new Action<bool>(staff.SetActive), true);

            // a hut that brings two more workers
            CUniversalObject hut = Uni("hut", "hut_title", new Vector3(2f, -5f, 0f), Work("stage1", 1f, Res(Food, 10)));
            Obj("offset_point", hut.gameObject);
            // Each finished hut stage calls add. The stage costs 10 Food and takes 1 s, and
            // AddWorker is set for two workers.
            AddWorker adder = Add<AddWorker>(hut.gameObject, "WorkerPrefrab", workerPrefab, "worker_count", 2, "dance_timer", 1f, "anim_name", "idle1");
            Wire(End(hut, 1), new Action(adder.add));

            // the bell on the hub
            Stage ring = Work("stage1", 3f);
            // Four worker slots with the idle animation, and parallel work set, so the 3 s bell
            // stage can hold four workers at once.
            ring.Workers = Enumerable.Repeat(new StageNeedWorker { workerType = E_PEOPLE_TYPE.E_WORKER, Animation = "idle" }, 4).ToArray();
            ring.isPapallelWorks = true;
            CUniversalObject bell = Uni("bell", "bell_title", new Vector3(-1.5f, -2.5f, 0f), ring);
            Loop(bell, 1);
            // The main image switches between default and pressed, and a separate ring child
            // switches between default and bell_active.
            Add<Animator>(bell.transform.Find("main_image").gameObject, "runtimeAnimatorController", new Anim().AddState("default").AddState("pressed"));
            Add<Animator>(Obj("ring", bell.gameObject), "runtimeAnimatorController", new Anim().AddState("default").AddState("bell_active"));
            Add<ForWhomTheBellTolls>(bell.gameObject);

            // a boulder by the castle that the hero and a worker roll away together
            Stage roll = Work("stage1", 2f);
            // One slot for the hero and one for a worker, each with the work animation. Nothing is
            // wired to the boulder's end here.
            roll.Workers = new[] { E_PEOPLE_TYPE.E_HERO, E_PEOPLE_TYPE.E_WORKER }.Select(t => new StageNeedWorker { workerType = t, Animation = "work" }).ToArray();
            roll.isPapallelWorks = true;
            Uni("boulder", "boulder_title", new Vector3(-2f, -6.5f, 0f), roll);

            // fields and a flag whose markers count toward an objective
            CUniversalObject field = Uni("field", "field_title", new Vector3(-6f, -4f, 0f), Work("stage1", 1f, null, Res(Food, 10), false));
            Loop(field, 1);
            CUniversalObject flag = Uni("flag", "flag_title", new Vector3(1.5f, -2f, 0f), Work("stage1", 1f));
            Loop(flag, 1);
            // The flag's MarkerCounter gets ObjectiveCount 2 and the same flagGoal sprite that the
            // flag objective counts with need_count 1.
            Add<MarkerCounter>(flag.gameObject, "ObjectiveCount", 2, "ObjectiveSprite", flagGoal);

            // a tree on the north-east road: wood, then it grows again
            CUniversalObject tree = Uni("tree", "tree_title", new Vector3(8.5f, 6f, 0f), Work("stage1", 2f, null, Res(Wood, 10), false), Timer("grow", 10f));
            // Looping from stage 2 makes a cycle: 2 s of work for 10 Wood, then a 10 s grow timer,
            // then back to stage 1.
            Loop(tree, 2);

            // the west road: a trap before the berry bush
            Stage waitStage = Work("wait_stage", 0f);
            // An empty worker array, so the wait stage needs nobody. The active stage costs 5 Food
            // and takes 1 s.
            waitStage.Workers = new StageNeedWorker[0];
            CUniversalObject trap = Uni("trap", "trap_title", new Vector3(-8f, -3f, 0f), waitStage, Work("active_stage", 1f, Res(Food, 5)));
            trap.GetComponent<Collider2D>().enabled = false;
            Add<Animator>(trap.transform.Find("main_image").gameObject, "runtimeAnimatorController", new Anim().AddState("default").AddState("active"));
            GameObject trapRadar = Obj("radar", trap.gameObject);
            // The Trap's radar is a 0.6-radius circle on its own child. The trap's own collider is
            // off, and its picture switches between default and active.
            Add<Trap>(trap.gameObject, "radar", Add<CircleCollider2D>(trapRadar, "radius", 0.6f), "objective_image", trapGoal);
            Uni("berry_bush", "berry_bush_title", new Vector3(-11f, -3f, 0f), Work("stage1", 1f, null, Res(Food, 5), false));

            // the mill: built and upgraded, two places for workers inside, a storage where bags of food are brought
            CUniversalObject mill = Raised("mill", new Vector3(-6f, 1.5f, 0f), 2, Work("build", 2f, Res(Wood, 10)), Work("occupy", 5f));
            var millUpgrades = new List<UpgradeConfig>
            {
                new UpgradeConfig { price = Res(Wood, 20), new_main_image = Art("mill2"), new_work_time = 3f },
                new UpgradeConfig { price = Res(Wood, 30), new_main_image = Art("mill3"), new_work_time = 4f }
            };
            // There are three objective images: built, then one per upgrade. Each upgrade gives a
            // new picture and a work time of 3 s, then 4 s.
            UpgradeBuilding millUpgrade = Add<UpgradeBuilding>(mill.gameObject, "upgrades", millUpgrades,
                "objective_images", new List<Sprite> { Art("mill_built", 1), Art("mill_up1", 1), Art("mill_up2", 1) },
                "buildplace_objective", Art("buildplace", 1), "max_upgr_objective", millGoal);
            // Every end of the looped build stage calls incUpgrade, so the same stage serves both
            // the first build and each upgrade.
            Wire(End(mill, 1), new Action(millUpgrade.incUpgrade));
            GameObject queue = UI("queue_timing", mill.gameObject);
            Add<Slider>(queue);
            Add<Image>(UI("Fill", queue));
            Add<Canvas>(Obj("build_canvas", mill.gameObject), "enabled", false);
            GameObject millCanvas = Canvas(mill.gameObject);
            var places = new List<WorkerPlaceInBuilding>();
            for (int i = 1; i <= 2; i++)
            {
                // A work time of 100000 s (almost 28 hours) on a looping stage keeps a worker in
                // place. Every place stands at the mill's position and has its collider off.
                CUniversalObject place = Uni("mill_place" + i, "mill_title", mill.transform.position, Work("stage1", 100000f));
                place.GetComponent<Collider2D>().enabled = false;
                Loop(place, 1);
                GameObject star = Obj("star" + i, millCanvas, false); // the place's button shows once the upgrades open the place
                Button button = BuildingButton(star, "mill_button" + i, "add_worker");
                // button_image and button_marker are found under the names BuildingButton gave its
                // children.
                places.Add(new WorkerPlaceInBuilding
                {
                    uni_object = place, button = button, button_image = button.transform.Find("image").GetComponent<Image>(),
                    button_marker = button.transform.Find("marker").GetComponent<Image>(), star = star
                });
            }
            // The mill's bags carry Food, and its storage stands at (-4, 2), apart from the mill.
            WorksInside(mill.gameObject, Food, places, new Vector3(-4f, 2f, 0f));

            // an earthquake that breaks the mill late in the level
            CUniversalObject volcano = Uni("volcano", "volcano_title", new Vector3(-10f, 1f, 0f), Timer("default_stage", 100f));
            // The red indicator starts hidden and switches between the disable and enable states.
            Obj("indicator_red", volcano.gameObject, false).AddComponent<Animator>().runtimeAnimatorController = new Anim().AddState("disable").AddState("enable");
            Add<Exclamation>(volcano.gameObject, "resource_monitoring", false);
            Wire(End(volcano, 1), new Action(Add<Earthquake>(volcano.gameObject).enableAltar));

            // the north road: a skeleton walks it, a military tent and a tower guard it
            EnemyController(new Dictionary<string, Vector3[]> { { "skeleton_path", new[] { points[12], points[13] } } },
                Base("skeleton_path", SkeletonPrefab(), 10f, 30f));

            Stage guard = Work("stage1", 100000f);
            // Workers[0] throws if the stage has no worker slot; the guard's slot uses the
            // military_idle animation.
            guard.Workers[0].Animation = "military_idle";
            CUniversalObject tent = Uni("military_tent", "military_tent_title", new Vector3(-2f, 7f, 0f), guard);
            Loop(tent, 1);
            GameObject tentRadar = Obj("radar", tent.gameObject);
            SpriteRenderer tentRadarImage = Add<SpriteRenderer>(Obj("radar_image", tent.gameObject), "enabled", false);
            Button tentButton = BuildingButton(Canvas(tent.gameObject), "tent_button", "add_worker");
            // button_marker must be created before the Find on the next line, or Find returns null
            // and GetComponent throws.
            Add<SpriteRenderer>(Obj("button_marker", tent.gameObject), "enabled", false);
            MilitaryTent military = Add<MilitaryTent>(tent.gameObject, "button_image", tentButton.transform.Find("image").GetComponent<Image>(),
                "button_marker", tent.transform.Find("button_marker").GetComponent<SpriteRenderer>(),
                "radar", Add<CircleCollider2D>(tentRadar, "radius", 4f), "radar_image", tentRadarImage);
            Wire(tentButton.onClick, new Action(military.buttonPress));

            // The tower has four frames, tower0 to tower3, and a 2 s build stage costing 10 Wood.
            // Its upgrades also cost Gold.
            CUniversalObject tower = Raised("tower", new Vector3(2f, 6f, 0f), 4, Work("build", 2f, Res(Wood, 10)));
            UpgradeBuilding towerUpgrade = Add<UpgradeBuilding>(tower.gameObject, "upgrades", new List<UpgradeConfig>
                {
                    new UpgradeConfig { price = Res(Wood, 20, Gold, 5), new_main_image = Art("tower_up1"), new_work_time = 3f },
                    new UpgradeConfig { price = Res(Wood, 30, Gold, 10), new_main_image = Art("tower_up2"), new_work_time = 4f }
                },
                "objective_images", new List<Sprite> { Art("tower_built", 1), Art("tower_up1_goal", 1), Art("tower_up2_goal", 1) },
                "buildplace_objective", Art("buildplace", 1), "max_upgr_objective", Art("tower_max", 1));
            GameObject bullet = Obj("bullet", tower.gameObject);
            Add<SpriteRenderer>(bullet, "enabled", false);
            // The damage list holds three values, as many as the objective_images. The guns start
            // with tower_enabled false.
            Tower guns = Add<Tower>(tower.gameObject, "bullet", bullet, "damage", new List<float> { 1f, 2f, 3f },
                "radar", Add<CircleCollider2D>(Obj("radar", tower.gameObject), "radius", 3f),
                "radar_image", Add<SpriteRenderer>(Obj("radar_image", tower.gameObject), "enabled", false),
                "tower_enabled", false, "shot_sound", Clip("shot"));
            GameObject flash = Obj("fire_flash", tower.gameObject);
            ParticleSystem flashParticles = Add<ParticleSystem>(flash);
            // The flash particles play when a firing interaction starts and stop when it ends.
            Wire(guns.start_fire_interaction, new Action(flashParticles.Play));
            Wire(guns.end_fire_interaction, new Action(flashParticles.Stop));
            // Both handlers hang on the same end, in this order: each finished build or upgrade
            // calls incUpgrade and then enable(true).
            Wire(End(tower, 1), new Action(towerUpgrade.incUpgrade));
            Wire(End(tower, 1), new Action<bool>(guns.enable), true);

            // the pigsty by the castle lets the enemies out again
            CUniversalObject pigsty = Uni("pigsty", "pigsty_title", new Vector3(-1.5f, -3.5f, 0f), Work("stage1", 1f));
            Loop(pigsty, 1);
            // The pigsty is looped, so every 1 s stage it finishes calls nextPigs once.
            Wire(End(pigsty, 1), new Action(Add<OutputPigs>(pigsty.gameObject).nextPigs));

            // the east road: a goblin tower that confuses workers (the hero pulls it down), a chest under it
            CUniversalObject goblinTower = Uni("goblin_tower", "goblin_tower_title", new Vector3(11f, -1f, 0f),
                Work("stage1", 2f, null, null, true, E_PEOPLE_TYPE.E_HERO));
            GameObject arrow = Obj("bullet", goblinTower.gameObject);
            Add<SpriteRenderer>(arrow, "enabled", false);
            // The goblin tower has an empty damage list and anti_enemy set to false, with
            // confuse_time 3 and a 2.5 radius. Unlike the tower above, it gets no tower_enabled
            // value here.
            Tower goblinGuns = Add<Tower>(goblinTower.gameObject, "bullet", arrow, "damage", new List<float>(), "anti_enemy", false, "confuse_time", 3f,
                "radar", Add<CircleCollider2D>(Obj("radar", goblinTower.gameObject), "radius", 2.5f),
                "radar_image", Add<SpriteRenderer>(Obj("radar_image", goblinTower.gameObject), "enabled", false), "shot_sound", Clip("shot"));
            // Once the hero finishes the 2 s stage, enable(false) is called on the goblin guns.
            // The goblin tower's stage is not looped.
            Wire(End(goblinTower, 1), new Action<bool>(goblinGuns.enable), false);
            Uni("chest", "chest_title", new Vector3(11f, -4f, 0f), Work("stage1", 1f, null, Res(Gold, 10)));

            // altars: speed, shields, untouchables; a tavern slows the workers, the fountain wakes them up
            CUniversalObject speedAltar = Uni("speed_altar", "speed_altar_title", new Vector3(4f, 2f, 0f),
                Work("default_stage", 1f, Res(Mana, 5)), Timer("active_stage", 20f));
            Loop(speedAltar, 2);
            // The second end passes -2, the negation of the first. One full altar cycle calls
            // speedUp with 2 and then with -2.
            Wire(End(speedAltar, 1), new Action<float>(level.units.speedUp), 2f);
            Wire(End(speedAltar, 2), new Action<float>(level.units.speedUp), -2f);
            CUniversalObject shieldAltar = Uni("shield_altar", "shield_altar_title", new Vector3(6f, 2f, 0f),
                Work("default_stage", 1f, Res(Mana, 5)), Timer("active_stage", 20f));
            Loop(shieldAltar, 2);
            WorkerShieldController shields = Add<WorkerShieldController>(shieldAltar.gameObject);
            // Shields are switched on when the paid stage ends and off when the 20 s timer ends;
            // the ghost altar below does the same for untouchability.
            Wire(End(shieldAltar, 1), new Action<bool>(shields.enableShields), true);
            Wire(End(shieldAltar, 2), new Action<bool>(shields.enableShields), false);
            CUniversalObject ghostAltar = Uni("ghost_altar", "ghost_altar_title", new Vector3(6f, 0f, 0f),
                Work("default_stage", 1f, Res(Mana, 5)), Timer("active_stage", 20f));
            Loop(ghostAltar, 2);
            WorkerUntouchController ghosts = Add<WorkerUntouchController>(ghostAltar.gameObject);
            Wire(End(ghostAltar, 1), new Action<bool>(ghosts.enableUntouch), true);
            Wire(End(ghostAltar, 2), new Action<bool>(ghosts.enableUntouch), false);
            CUniversalObject tavern = Uni("tavern", "tavern_title", new Vector3(4f, -4f, 0f), Work("stage1", 1f, null, Res(Gold, 5)));
            Loop(tavern, 1);
            // The slower lives on the tavern, and the fountain calls the same instance's
            // resetSlow, so there is a single WorkerSlower behind both.
            WorkerSlower slower = Add<WorkerSlower>(tavern.gameObject);
            Wire(End(tavern, 1), new Action(slower.Slow));
            CUniversalObject fountain = Uni("fountain", "fountain_title", new Vector3(6f, -4f, 0f), Work("stage1", 1f));
            Loop(fountain, 1);
            Wire(End(fountain, 1), new Action(slower.resetSlow));

            // a cursed chest: whoever stands by it when it opens is frozen in ice until the ice is broken
            GameObject ice = Uni("ice", "ice_title", Vector3.zero, Work("press_stage", 1f, Res(Mana, 5))).gameObject;
            Add<Slider>(UI("freeze_timing", ice));
            CUniversalObject cursed = Uni("cursed_chest", "cursed_chest_title", new Vector3(-2f, 0f, 0f), Work("stage1", 1f, null, Res(Gold, 20)));
            Add<Exclamation>(cursed.gameObject);
            HarvestOfLife harvest = Add<HarvestOfLife>(cursed.gameObject, "iceblock_prefab", Host.Prefab(ice.GetComponent<CUniversalObject>()));
            // The cursed chest gives 20 Gold; it is not looped, and its end calls enableAltar.
            Wire(End(cursed, 1), new Action(harvest.enableAltar));

            // the dam: its lever breaks every stone of the dam
            CUniversalObject lever = Uni("dam_lever", "dam_lever_title", new Vector3(-8f, 4f, 0f), Work("stage1", 1f));
            // The dust effect starts inactive, and the lever's end calls breakAllStone.
            GameObject dust = Obj("destruct_dust", lever.gameObject, false);
            Add<ParticleSystem>(dust);
            Wire(End(lever, 1), new Action(Add<BreakAllStone>(lever.gameObject).breakAllStone));
            foreach (float x in new[] { -9f, -7f })
            {
                // Both stones share the name "dam_stone" and stand at x -9 and x -7. Each is a 2 s
                // stage costing 5 Food and shows three frames, dam_stone0 to dam_stone2.
                CUniversalObject stone = Uni("dam_stone", "dam_stone_title", new Vector3(x, 6.5f, 0f), Work("stage1", 2f, Res(Food, 5)));
                Add<CImageHolder>(stone.transform.Find("main_image").gameObject, "Sprites", Frames("dam_stone", 3));
            }

            // two lanterns open the gate
            CUniversalObject gate = Uni("gate", "gate_title", new Vector3(0f, 3.2f, 0f), Work("closed", 0f));
            // The closed stage takes no time, and not_press is set on it. Its only way forward
            // here is GoToNextStage from the counter's MainEvent.
            gate.config.arr_stage[0].not_press = true;
            // MiniEventCount 2 matches the two lanterns, and each finished lantern stage calls
            // MiniEventComplete once.
            UniEventCounter lanterns = Add<UniEventCounter>(gate.gameObject, "MiniEventCount", 2);
            Wire(lanterns.MainEvent, new Action(gate.GoToNextStage));
            foreach (int i in new[] { 1, 2 })
            {
                // Lantern 1 stands at x -1.5 and lantern 2 at x 1.5. Each costs 5 Wood and is not
                // looped.
                CUniversalObject lantern = Uni("lantern" + i, "lantern_title", new Vector3(i == 1 ? -1.5f : 1.5f, 1.5f, 0f), Work("stage1", 1f, Res(Wood, 5)));
                Wire(End(lantern, 1), new Action(lanterns.MiniEventComplete));
            }

            // The watcher is registered after PlayLevel, so the level runs first.
            PlayLevel(level);
            WatchLevel2();
        }

        // Prints what the player sees of the buildings and units: workers counted, warriors, frozen or captive workers,
        // the tower's shots, upgrades, the enemy.
        static void WatchLevel2()
        {
            // The last text printed for each key; a key is printed the first time it is seen and
            // afterwards only when its text differs.
            var seen = new Dictionary<string, string>();
            Action<string, string> show = (what, now) =>
            {
                string was;
                // A missing key or a different value prints, and the assignment inside the print
                // also stores it. For example, "units" printed as "3, speed 1" stays silent until
                // the count or speed changes.
                if (!seen.TryGetValue(what, out was) || was != now)
                    Console.WriteLine("  " + what + ": " + (seen[what] = now));
            };
            OnFrame(() =>
            {
                // Frames are skipped until both controller instances exist and the level has at
                // least one object.
                if (!CUnitController.Instance || !CLevelController.Instance || CLevelController.Instance.objects_list.Count == 0)
                    return;
                IList<CWorker> units = CUnitController.Instance.getWorkers();
                show("units", units.Count + ", speed " + CUnitController.Instance.default_speed);
                // Workers with a FightingWeapon are listed, and " fighting" is added when they
                // have a target enemy. With no warriors the text is empty, and it is still printed
                // once.
                show("warriors", string.Join(", ", units.Where(w => w.GetComponent<FightingWeapon>()).Select(w => w.name + (w.GetComponent<FightingWeapon>().target_enemy ? " fighting" : ""))));
                show("frozen", string.Join(", ", units.Where(w => w.GetComponent<WorkerIceBlock>()).Select(w => w.name)));
                show("shielded", units.Count(w => w.GetComponent<WorkerShield>() && w.GetComponent<WorkerShield>().shield_enabled).ToString());
                show("untouchable", units.Count(w => w.GetComponent<WorkerUntouch>() && w.GetComponent<WorkerUntouch>().untouch_enabled).ToString());
                // Counts scared workers whose current animator state is PauseWait.
                show("captive or confused", units.Count(w => w.isWorkerScary() && w.getCurrentStateInfo().IsName("PauseWait")).ToString());
                // The upgrade and tower lines are keyed by object name; objects with the same name
                // share one key.
                foreach (UpgradeBuilding u in UnityEngine.Object.FindObjectsOfType<UpgradeBuilding>())
                    show(u.name + " upgrade", u.Upgrade.ToString());
                foreach (Tower t in UnityEngine.Object.FindObjectsOfType<Tower>())
                    show(t.name + " guns", t.isEnabled() ? "on" : "off");
                // Every enemy writes under the one "skeleton" key, so with two enemies the line is
                // printed again whenever their texts differ. An enemy whose SpriteRenderer is
                // disabled shows as hidden.
                foreach (CEnemy e in CEnemyController.Instance.getAllEnemies(true))
                    show("skeleton", !e.GetComponent<SpriteRenderer>().enabled ? "hidden" : "HP " + e.current_HP + (e.fight_enable ? ", fighting" : ""));
            });
        }
    }
}
