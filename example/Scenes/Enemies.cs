using System;
using System.Collections.Generic;
using System.Linq;
using game;
using UnityEngine;
using UnityEngine.UI;
using Anim = UnityEngine.RuntimeAnimatorController;

namespace Example
{
    // What a level holds for its enemies, as the scene and the prefab assets hold it: the enemy controller with its bases and
    // their paths (Graf components named by path_name), enemy prefabs with the children and animator states their scripts
    // look up, the warriors that fight them (hero, wife, mercenaries, the dog from its kennel) and the objects they spoil.
    public static partial class Scenes
    {
        /// <summary>An enemy's animator controller: layer "Base" walks, fights, works and dies; layer 1 plays the extra moves.</summary>
        public static Anim EnemyAnimator()
        {
            var c = new Anim().NameLayer(0, "Base");
            foreach (string s in new[] { "Idle", "Move", "Attack", "Work", "MoveWithBag" })
                c.AddState(s, 1f, true);
            c.AddState("Die", 1f);
            c.AddState("empty", 1f, true, 1).AddState("kick", 0.5f, false, 1).AddState("birth", 1f, false, 1);
            c.AddTransition(null, "Move", -1, Anim.Trigger("Move"));
            c.AddTransition(null, "Idle", -1, Anim.Trigger("Stop"));
            c.AddTransition(null, "Attack", -1, Anim.Trigger("Attack"));
            c.AddTransition(null, "Work", -1, Anim.Trigger("Work"));
            c.AddTransition(null, "MoveWithBag", -1, Anim.Trigger("MoveWithBag"));
            c.AddTransition(null, "Die", -1, Anim.Trigger("LosingFight"));
            c.AddTransition(null, "empty", -1, Anim.Trigger("ResetWorkingLayer"));
            return c;
        }

        /// <summary>An enemy prefab: the enemy script on the root with its sprite (the enemy's counter) and click zone, the
        /// animated "image", the "radar_zone", a marker shown while a warrior is sent; more children by the caller.</summary>
        public static T EnemyPrefab<T>(string name, float hp, float speed, Action<GameObject> children, params object[] fields) where T : CEnemy
        {
            GameObject go = Obj(name);
            Add<SpriteRenderer>(go, "sprite", Art(name));
            Add<BoxCollider>(go, "size", new Vector3(1.5f, 1.5f, 1f));
            GameObject image = Obj("image", go);
            Add<SpriteRenderer>(image);
            Add<Animator>(image, "runtimeAnimatorController", EnemyAnimator());
            Add<BoxCollider>(Obj("radar_zone", go), "size", new Vector3(2.5f, 2.5f, 1f));
            GameObject marker = Obj("marker_" + name);
            Add<SpriteRenderer>(marker, "sprite", Art("enemy_marker"));
            Obj("bubble_pos", marker).transform.localPosition = new Vector3(0f, 1.5f, 0f);
            Host.Prefab(marker);
            if (children != null)
                children(go);
            T enemy = Add<T>(go, "max_HP", hp, "speed", speed, "marker", marker);
            for (int i = 0; i + 1 < fields.Length; i += 2)
                Set(enemy, (string)fields[i], fields[i + 1]);
            return Host.Prefab(enemy);
        }

        /// <summary>A skeleton: its death image with the bodies that fade out, and its tip.</summary>
        public static EnemySkeleton SkeletonPrefab()
        {
            return EnemyPrefab<EnemySkeleton>("skeleton", 3f, 1.5f, go =>
            {
                GameObject death = Obj("image_death", go, false);
                Body(death, "body");
                Body(death, "Cloth");
                Obj("tip", go, false);
            }, "enemy_type", E_ENEMY_TYPES.ENEMY_SKELETON);
        }

        /// <summary>A body that fades out (its own material), as the skinned meshes of the undead have.</summary>
        static void Body(GameObject parent, string name)
        {
            Add<SkinnedMeshRenderer>(Obj(name, parent), "sharedMaterials", new[] { new Material((Shader)null) { name = name } });
        }

        /// <summary>An enemy base as the controller's list holds it (private fields are serialized and set by the scene).</summary>
        public static EnemyBase Base(string path, CEnemy prefab, float startTimer, float timer, bool day = true, CUniversalObject block = null)
        {
            var b = new EnemyBase { path_name = path, enemyPrefrab = prefab, Timer = timer, block_object = block, block_some_objects = new List<CUniversalObject>() };
            Set(b, "StartTimer", startTimer);
            Set(b, "day_or_night", day);
            return b;
        }

        /// <summary>The level's enemy controller with its bases and one Graf per path (points in the level's coordinates).</summary>
        public static CEnemyController EnemyController(Dictionary<string, Vector3[]> paths, params EnemyBase[] bases)
        {
            GameObject go = Obj("EnemyController");
            foreach (var p in paths)
                Add<Graf>(go, "graph_name", p.Key, "points", new List<Vector3>(p.Value));
            return Add<CEnemyController>(go, "enemies_base", new List<EnemyBase>(bases));
        }

        /// <summary>A warrior placed in the scene (hero, wife, mercenary): a unit with its weapon.</summary>
        public static CHero Warrior(string name, E_PEOPLE_TYPE type, Vector3 position, float damage, float attackSpeed = 1f)
        {
            CHero unit = Unit<CHero>(name, type, Art(name));
            unit.transform.position = position;
            Add<FightingWeapon>(unit.gameObject, "damage", damage, "attack_speed", attackSpeed);
            return unit;
        }

        /// <summary>Calls a method of a scene object with an argument set in the scene when the event fires.</summary>
        static void Wire(UnityEngine.Events.UnityEventBase e, UnityEngine.Object target, string method, object argument = null)
        {
            Type arg = argument == null ? null : argument.GetType();
            Type type = arg == null ? typeof(Action) : typeof(Action<>).MakeGenericType(arg);
            Wire(e, Delegate.CreateDelegate(type, target, method), argument);
        }

        /// <summary>After this stage the object goes on to the given stage (its end event sets NextStage, as the scene wires it).</summary>
        static Stage Then(Stage s, CUniversalObject o, int nextStage)
        {
            Wire(s.interaction.EndInteraction, o, "set_NextStage", nextStage);
            return s;
        }

        static CUniversalObject Repeating(CUniversalObject o, params int[] next)
        {
            for (int i = 0; i < next.Length; i++)
                if (next[i] > 0)
                    Then(o.config.arr_stage[i], o, next[i]);
            return o;
        }

        /// <summary>A food field: harvested ("active"), then it grows again ("cooldown"); spoiled ("reset") it lies in "dust"
        /// until a worker clears it.</summary>
        public static CUniversalObject FoodField(Vector3 position)
        {
            CUniversalObject field = Uni("food_field", "food_field_title", position,
                NewStage("active", Res(), Res(Food, 10), true, 2f, E_PEOPLE_TYPE.E_WORKER),
                NewStage("cooldown", Res(), Res(), false, 8f, E_PEOPLE_TYPE.E_TIME),
                NewStage("reset", Res(), Res(), false, 0f),
                NewStage("dust", Res(Wood, 5), Res(), false, 2f, E_PEOPLE_TYPE.E_WORKER));
            return Repeating(field, 0, 1, 4, 2);
        }

        /// <summary>The ice a worker is frozen in: a worker breaks it for mana before the time runs out.</summary>
        static CUniversalObject IcePrefab()
        {
            CUniversalObject ice = Uni("ice", "ice_title", Vector3.zero, NewStage("press_stage", Res(Mana, 5), Res(), true, 1f, E_PEOPLE_TYPE.E_WORKER));
            Add<Slider>(UI("freeze_timing", ice.gameObject));
            return Host.Prefab(ice);
        }

        static Vector3 P(float x, float y) { return new Vector3(x, y, 0f); }

        static string At(Component c) { return string.Format("({0:0.0}, {1:0.0})", c.transform.position.x, c.transform.position.y); }

        // Prints what the player sees of the fight: enemies coming and going, hits, workers panicking, caught or frozen,
        // warriors sent. With AutoPlay it clicks through dialogs and, every two seconds, clicks an enemy that no warrior is
        // after (a boss while it walks).
        static void WatchEnemies()
        {
            var seen = new Dictionary<CPeople, string>();
            var clicked = new Dictionary<CEnemy, float>();
            float next = 0f;
            OnFrame(() =>
            {
                if (!CEnemyController.Instance || !CUnitController.Instance)
                    return;
                var people = new List<CPeople>(CEnemyController.Instance.getAllEnemies(true).Cast<CPeople>());
                people.AddRange(CUnitController.Instance.getWorkers().Cast<CPeople>());
                people = people.Distinct().Where(p => p && p.gameObject.activeInHierarchy && Get<List<Renderer>>(p, "AllRenderer").Count > 0).ToList();
                foreach (CPeople p in people)
                {
                    string now = Describe(p), was;
                    if (seen.TryGetValue(p, out was) && was == "gone" && now == "dies")
                        now = "rises";
                    if (seen.TryGetValue(p, out was) && was != now && now != null)
                        Console.WriteLine("  " + p.name.Replace("(Clone)", "") + " " + At(p) + ": " + now);
                    seen[p] = now;
                }
                if (!AutoPlay)
                    return;
                CDialog dialog = CLevelController.Instance ? CLevelController.Instance.GetComponent<CDialog>() : null;
                if (dialog && dialog.dialog_panel.activeSelf)
                {
                    Console.WriteLine("  dialog: " + string.Join(" / ", dialog.dialog_panel.GetComponentsInChildren<Text>().Select(t => t.text)));
                    Host.MouseButton(0, true);
                    Host.MouseButton(0, false);
                    return;
                }
                if (Time.time < next)
                    return;
                next = Time.time + 2f;
                float last;
                CEnemy target = people.OfType<CEnemy>().FirstOrDefault(e => e.isVisible() && e.isFreedom() && (e is EnemyBoss ? e.isMoving : !e.target_setted)
                    && (!clicked.TryGetValue(e, out last) || Time.time > last + 10f));
                if (target)
                {
                    clicked[target] = Time.time;
                    Console.WriteLine("  click: " + target.name.Replace("(Clone)", ""));
                    target.SendMessage("OnMouseEnter", SendMessageOptions.DontRequireReceiver);
                    target.SendMessage("OnMouseUp", SendMessageOptions.DontRequireReceiver);
                }
            });
        }

        static string Describe(CPeople p)
        {
            var e = p as CEnemy;
            Animator death = e ? e.GetComponent<Animator>() : null;
            if (e)
                return !e.isVisible() ? "gone" : !e.isAlive() || (death && death.enabled) ? "dies" : e.fight_enable ? "fights" : e.target_setted ? "is targeted" : "walks";
            var w = (CWorker)p;
            var weapon = w.GetComponent<FightingWeapon>();
            if (weapon && weapon.target_enemy)
                return (weapon.active ? "fights " : "goes for ") + weapon.target_enemy.name.Replace("(Clone)", "");
            if (w.GetComponent<WorkerIceBlock>())
                return "frozen";
            if (w.getCurrentStateInfo().IsName("PanickGoHome"))
                return "panics";
            if (w.getCurrentStateInfo().IsName("PauseWait"))
                return "is held";
            return null;
        }

        /// <summary>The dog's prefab: a unit with its click zone, its weapon and the command marker (sit / guard) its script instantiates.</summary>
        static Dog DogPrefab()
        {
            Dog dog = Unit<Dog>("dog", E_PEOPLE_TYPE.E_DOG, Art("dog"));
            dog.invisible_wait_state = false;
            Add<BoxCollider>(dog.gameObject, "size", new Vector3(1f, 1f, 1f));
            Add<FightingWeapon>(dog.gameObject, "damage", 1f);
            GameObject marker = Obj("dog_marker");
            GameObject canvas = UI("canvas", marker);
            Add<Canvas>(canvas);
            foreach (string b in new[] { "free_button", "protect_button" })
            {
                GameObject button = UI(b, canvas);
                Add<Image>(button);
                Add<SimpleButton>(button);
            }
            dog.canvas_marker = Host.Prefab(marker);
            return Host.Prefab(dog);
        }

        static void Add(GameObject parent, string child, bool active = true)
        {
            Add<SpriteRenderer>(Obj(child, parent, active), "sprite", Art(child), "sharedMaterial", new Material((Shader)null));
        }

        // Level 3: the simple enemies. The castle at the bottom with the dog's kennel. Skeletons walk the west road by the tree,
        // the witch walks the south-west by night by the spring, boars come to the field in the east, a goblin woodcutter takes the
        // sawmill in the south-east, mushrooms grow on the north-west road to the well, goblins walk by their base on the north-east
        // road to the gold mine, the succubus loops round the orchard in the far north-west, scorpions come over the bridge in the
        // far north-east once it is built, and the unicorn grazes at the top by its food.
        [Scene("Level_3")]
        static void Level_3()
        {
            Vector3[] points =
            {
                P(0, -6), P(1.5f, -6), P(-1.5f, -6), P(0, -7.5f), P(0, -3),
                P(-4, -3), P(-8, -3), P(-12, -3),
                P(4, -3), P(8, -3), P(12, -3),
                P(0, 1), P(-4, 1), P(-8, 1), P(-12, 1),
                P(4, 1), P(8, 1), P(12, 1),
                P(0, 5), P(-6, 5), P(6, 5), P(-12, 5), P(12, 5), P(15, 5),
                P(-5, -7), P(-10, -7), P(5, -7), P(10, -7), P(14, -7),
                P(0, 7.5f), P(4, 7.5f), P(-4, 7.5f)
            };
            int[] edges = { 0, 1, 0, 2, 0, 3, 0, 4, 4, 5, 5, 6, 6, 7, 4, 8, 8, 9, 9, 10, 4, 11, 11, 12, 12, 13, 13, 14,
                11, 15, 15, 16, 16, 17, 11, 18, 18, 19, 19, 21, 18, 20, 20, 22, 22, 23, 2, 24, 24, 25, 1, 26, 26, 27, 27, 28, 18, 29, 29, 30, 29, 31 };
            Func<int, Vector3> at = i => points[i];
            var skeletons = new CObective { inventory_name = Art("skeleton"), need_count = 2, dict_text = "objective_skeletons" };
            Level level = LevelBase(points, edges, points[0], 3, Res(Food, 30, Wood, 30, Gold, 20, Mana, 20),
                skeletons, new CObective { object_name = "orchard", object_stage = -1, need_count = 1, dict_text = "objective_orchard" });
            level.config.weather = E_WEATHER_TYPE.NIGHT;
            level.config.day_time = 45f;
            level.config.weather_time = 25f;

            Uni("tree", "tree_title", P(-8, -4.2f),
                NewStage("stage1", Res(), Res(Wood, 10), false, 2f, E_PEOPLE_TYPE.E_WORKER),
                NewStage("stage2", Res(), Res(Wood, 10), false, 2f, E_PEOPLE_TYPE.E_WORKER));
            Uni("spring", "spring_title", P(-10, -5.8f), NewStage("stage1", Res(), Res(Mana, 10), false, 2f, E_PEOPLE_TYPE.E_WORKER));
            FoodField(P(8, -4.2f));
            CUniversalObject sawmill = Repeating(Uni("sawmill", "sawmill_title", P(10, -5.8f),
                NewStage("ready", Res(), Res(Wood, 10), false, 2f, E_PEOPLE_TYPE.E_WORKER),
                NewStage("inactive", Res(), Res(), false, 10f, E_PEOPLE_TYPE.E_TIME)), 0, 1);
            Add(sawmill.gameObject, "enemy_marker");
            Add(sawmill.gameObject, "marker_red", false);
            // ready again, the sawmill takes clicks and the woodcutter's visits again (a theft turned both off)
            Wire(sawmill.config.arr_stage[1].interaction.EndInteraction, sawmill.GetComponent<Collider2D>(), "set_enabled", true);
            Wire(sawmill.config.arr_stage[1].interaction.EndInteraction, sawmill.transform.Find("enemy_marker").gameObject, "SetActive", true);
            Uni("well", "well_title", P(-8, 2.2f), NewStage("stage1", Res(), Res(Mana, 10), false, 2f, E_PEOPLE_TYPE.E_WORKER));
            Uni("gold_mine", "gold_mine_title", P(8, 2.2f), NewStage("stage1", Res(), Res(Gold, 10), false, 2f, E_PEOPLE_TYPE.E_WORKER),
                NewStage("stage2", Res(), Res(Gold, 10), false, 2f, E_PEOPLE_TYPE.E_WORKER));
            Uni("orchard", "orchard_title", P(-12, 6.2f), NewStage("stage1", Res(), Res(Food, 10), false, 2f, E_PEOPLE_TYPE.E_WORKER),
                NewStage("stage2", Res(), Res(Food, 10), false, 2f, E_PEOPLE_TYPE.E_WORKER), NewStage("stage3", Res(), Res(Food, 10), false, 2f, E_PEOPLE_TYPE.E_WORKER));
            Uni("berry_bush", "berry_bush_title", P(8, 6), NewStage("stage1", Res(), Res(Food, 10), false, 2f, E_PEOPLE_TYPE.E_WORKER),
                NewStage("stage2", Res(), Res(Food, 10), false, 2f, E_PEOPLE_TYPE.E_WORKER));
            Uni("herb_patch", "herb_patch_title", P(-4, 8.3f), NewStage("stage1", Res(), Res(Mana, 10), false, 1f, E_PEOPLE_TYPE.E_WORKER),
                NewStage("stage2", Res(), Res(Mana, 10), false, 1f, E_PEOPLE_TYPE.E_WORKER), NewStage("stage3", Res(), Res(Mana, 10), false, 1f, E_PEOPLE_TYPE.E_WORKER));
            Stage broken = NewStage("stage1", Res(Wood, 10), Res(), true, 2f, E_PEOPLE_TYPE.E_WORKER);
            broken.danger = true;
            CUniversalObject bridge = Uni("bridge", "bridge_title", at(22), broken);

            // the goblins' base: a kicked worker is held there until the hero buys them free
            Stage captive = NewStage("captive", Res(), Res(), false, 1f, E_PEOPLE_TYPE.E_HERO);
            captive.not_press = true;
            CUniversalObject goblinBase = Uni("goblin_base", "goblin_base_title", P(13, 1.8f), captive);
            var icon = Add<SpriteRenderer>(Obj("worker_icon", goblinBase.gameObject), "sprite", Art("worker"), "enabled", false);
            GoblinBaseController holder = Add<GoblinBaseController>(goblinBase.gameObject, "freedom_sprite", Gold, "worker_icon", icon,
                "freedom_price", 10f, "captive_res", Art("captive"));
            Wire(captive.interaction.EndInteraction, holder, "freeWorkers");
            Then(captive, goblinBase, 1);

            // the kennel: built, the dog comes out
            CUniversalObject kennel = Uni("kennel", "kennel_title", P(-2.5f, -7.2f), NewStage("build", Res(Wood, 5), Res(), true, 1f, E_PEOPLE_TYPE.E_WORKER));
            Obj("offset_point", kennel.gameObject);
            AddWorker addDog = Add<AddWorker>(kennel.gameObject, "WorkerPrefrab", DogPrefab(), "anim_name", "idle", "dance_timer", 1f);
            Wire(kennel.config.arr_stage[0].interaction.EndInteraction, addDog, "add");

            // the unicorn's food: a worker sows it, then it is ready for the unicorn, who eats it and it must be sown again
            Stage ready = NewStage("ready_stage", Res(), Res(), false, 0f);
            ready.not_press = true;
            CUniversalObject food = Uni("unicorn_food", "unicorn_food_title", P(4, 8.3f),
                NewStage("sow", Res(Food, 5), Res(), true, 1f, E_PEOPLE_TYPE.E_WORKER), ready);
            Then(ready, food, 1);
            GameObject plate = food.transform.Find("main_image").gameObject;
            for (int i = 2; i <= 4; i++)
                Add<SpriteRenderer>(Obj(i.ToString(), plate), "sprite", Art("unicorn_food" + i), "enabled", i == 4, "sharedMaterial", new Material((Shader)null));
            Unicorn unicorn = Unit<Unicorn>("unicorn", E_PEOPLE_TYPE.E_UNICORN, Art("unicorn"));
            unicorn.transform.position = at(29);
            Set(unicorn, "eat_timer", 6f);
            Set(unicorn, "invisible_wait_state", false);
            ((Anim)unicorn.GetComponentInChildren<Animator>().runtimeAnimatorController).AddState("eating", 1f, true, 1).AddState("micro_attack", 1f, false, 1);
            Add<FightingWeapon>(unicorn.gameObject, "damage", 1f, "enabled", false);

            CUniversalObject ice = IcePrefab();
            CEnemy skeleton = SkeletonPrefab();
            CEnemy witch = EnemyPrefab<EnemyWitch>("witch", 3f, 1.5f, go => Body(go.transform.Find("image").gameObject, "body"),
                "enemy_type", E_ENEMY_TYPES.ENEMY_WITCH, "iceblock_prefab", ice);
            CEnemy boar = EnemyPrefab<EnemyBoar>("boar", 3f, 2f, null, "enemy_type", E_ENEMY_TYPES.ENEMY_BOAR, "work_timer", 3f);
            CEnemy woodcutter = EnemyPrefab<EnemyGoblinWoodcutter>("goblin_woodcutter", 3f, 2f, null, "enemy_type", E_ENEMY_TYPES.ENEMY_GOBLIN,
                "all_targets", new List<CUniversalObject> { sawmill }, "dog_scary_need", Res(Food, 5));
            CEnemy shroom = EnemyPrefab<EnemyShroom>("shroom", 3f, 1.5f, go =>
            {
                Body(go, "cap");
                Add<BoxCollider>(Obj("dust_zone", go), "size", new Vector3(9f, 9f, 1f), "enabled", false);
                Add<ParticleSystem>(Obj("dust", go));
            }, "enemy_type", E_ENEMY_TYPES.ENEMY_SHROOM);
            Set(shroom, "DustZone", shroom.transform.Find("dust_zone").GetComponent<Collider>());
            Set(shroom, "Dust", shroom.transform.Find("dust").GetComponent<ParticleSystem>());
            CEnemy goblin = EnemyPrefab<EnemyGoblin>("goblin", 3f, 1.5f,
                go => Add<BoxCollider>(Obj("kick_zone", go), "size", new Vector3(2.5f, 2.5f, 1f)),
                "enemy_type", E_ENEMY_TYPES.ENEMY_GOBLIN, "dog_scary_need", Res(Food, 5));
            Set(goblin, "kick_zone", goblin.transform.Find("kick_zone").GetComponent<Collider>());
            CEnemy succubus = EnemyPrefab<EnemySuccubus>("succubus", 3f, 1.5f, null, "enemy_type", E_ENEMY_TYPES.ENEMY_SUCCUB);
            CEnemy scorpion = EnemyPrefab<EnemyScorpion>("scorpion", 3f, 1.5f, null, "enemy_type", E_ENEMY_TYPES.ENEMY_SCORPION, "iceblock_prefab", ice);

            EnemyController(new Dictionary<string, Vector3[]>
                {
                    { "skeleton_path", new[] { at(7), at(6), at(5) } },
                    { "witch_path", new[] { at(25), at(24), at(25) } },
                    { "boar_path", new[] { at(10), at(9) } },
                    { "woodcutter_path", new[] { at(28), at(27) } },
                    { "shroom_path", new[] { at(14), at(13), at(12) } },
                    { "goblin_path", new[] { at(17), at(16), at(15) } },
                    { "succubus_path", new[] { at(19), at(21), at(19) } },
                    { "scorpion_path", new[] { at(23), at(22), at(20) } },
                    { "unicorn", new[] { at(29), at(31) } },
                },
                Base("skeleton_path", skeleton, 3f, 5f),
                Base("witch_path", witch, 1f, 20f, false),
                Base("boar_path", boar, 4f, 20f),
                Base("woodcutter_path", woodcutter, 6f, 20f),
                Base("shroom_path", shroom, 2f, 20f),
                Base("goblin_path", goblin, 3f, 15f),
                Base("succubus_path", succubus, 5f, 20f),
                Base("scorpion_path", scorpion, 2f, 20f, true, bridge));

            Warrior("hero", E_PEOPLE_TYPE.E_HERO, points[0], 1f);
            PlayLevel(level);
            WatchEnemies();
            Show("dog", () => { Dog d = UnityEngine.Object.FindObjectOfType<Dog>(); return d ? (object)d.current_command : null; });
        }

        /// <summary>A building whose workers stay inside (YankeeBuilding), entered by its button, with a storage that takes in the bags
        /// of wood brought to it, and that goes up a level (UpgradeBuilding): its "build" stage raises it, an "occupy" stage is a
        /// mummy inside that mercenaries drive out. Upgraded once as the scene saves it.</summary>
        static CUniversalObject Building(string name, Vector3 position)
        {
            Stage build = NewStage("build", Res(Wood, 10), Res(), true, 2f, E_PEOPLE_TYPE.E_WORKER);
            Stage occupy = NewStage("occupy", Res(), Res(), true, 3f, E_PEOPLE_TYPE.E_MERCENARY);
            CUniversalObject b = Uni(name, name + "_title", position, build, occupy);
            GameObject go = b.gameObject;
            Add<Slider>(UI("queue_timing", go));
            GameObject indicator = Obj("indicator", go);
            Add<SpriteRenderer>(Obj("up_image", indicator));
            Add<SpriteRenderer>(Obj("build_image", indicator));
            Add<Canvas>(UI("build_canvas", go), "enabled", false);
            GameObject canvas = UI("canvas", go);
            Add<Canvas>(canvas);
            Obj("mummy_danger", go, false);
            CUniversalObject place = Repeating(Uni(name + "_place", "workplace_title", position + new Vector3(0.5f, 0f, 0f),
                NewStage("work", Res(), Res(), false, 1000f, E_PEOPLE_TYPE.E_WORKER)), 1);
            place.GetComponent<Collider2D>().enabled = false;
            GameObject button = UI(name + "_button", canvas);
            Add<ButtonBubble>(button, "title", "add_worker");
            var workplace = new WorkerPlaceInBuilding { uni_object = place, button = Add<Button>(button), button_image = Add<Image>(button),
                button_marker = Add<Image>(UI("marker", button), "enabled", false) };
            Add<Exclamation>(go);
            UpgradeBuilding upgrader = Add<UpgradeBuilding>(go, "upgrades", new List<UpgradeConfig> { new UpgradeConfig { price = Res(Wood, 20), new_work_time = 2f } },
                "objective_images", new List<Sprite> { Art(name + "_1"), Art(name + "_2") }, "buildplace_objective", Art(name + "_place"),
                "max_upgr_objective", Art(name + "_max"), "current_upgrade", 0);
            YankeeBuilding yankee = WorksInside(go, Wood, new List<WorkerPlaceInBuilding> { workplace }, position - new Vector3(0.5f, 0f, 0f));
            Wire(build.interaction.EndInteraction, upgrader, "incUpgrade");
            Then(build, b, 1);
            Wire(occupy.interaction.EndInteraction, yankee, "deoccupyBuilding");
            Then(occupy, b, 1);
            return b;
        }

        /// <summary>A knight's prefab: a boss paid off step by step by mercenaries (NeedStepByStep), with the marker that shows the
        /// mercenaries' places, the price's progress, its stages and swords, and the root animator that plays its death.</summary>
        static T KnightPrefab<T>(string name, int swords, Sprite weapon) where T : EnemyBoss
        {
            GameObject marker = Obj("multi_marker_" + name);
            GameObject places = Obj("markers", marker);
            for (int i = 0; i < 2; i++)
                Add<SpriteRenderer>(Obj("m" + i, places, false), "sprite", Art("mercenary_marker"));
            Add<Slider>(UI("timing", marker));
            Obj("bubble_pos", marker).transform.localPosition = new Vector3(0f, 2f, 0f);
            for (int i = 1; i <= 3; i++)
            {
                GameObject icons = Obj("stage" + i + "_icons", marker, i == 1);
                for (int k = 0; k < 2; k++)
                    Add<SpriteRenderer>(Obj("mid", icons), "sprite", Art("mercenary_icon"));
            }
            Add<Text>(UI("stage1_text", marker));
            for (int i = 1; i <= swords; i++)
                Add<SpriteRenderer>(Obj("sword" + i, marker), "sprite", Art("sword_icon"));
            Obj("rain", marker, false);
            Host.Prefab(marker);

            T knight = EnemyPrefab<T>(name, 10f, 1.2f, go =>
            {
                Add<Animator>(go, "runtimeAnimatorController", new Anim().AddState("idle").AddState("death", 2f), "enabled", false);
                Obj("regular_smog", go);
                Obj("offset1", go).transform.localPosition = new Vector3(1f, 0f, 0f);
                Add<NeedStepByStep>(go, "resource", Gold, "price", 8f, "icons", new List<SpriteRenderer>(), "update_price_timer", 0.25f);
            }, "enemy_type", E_ENEMY_TYPES.ENEMY_BOSS, "boss_name", name, "multi_marker", marker, "max_warrior_count", 2,
                "need_res_type", weapon, "need_res_count", swords);
            knight.offset_points = new[] { knight.transform.Find("offset1").gameObject };
            return knight;
        }

        /// <summary>A place where fire rains: quiet ("disable"), set burning by an enemy ("active") until a worker puts it out.</summary>
        static CUniversalObject Firerain(Vector3 position)
        {
            Stage quiet = NewStage("disable", Res(), Res(), false, 0f);
            quiet.not_press = true;
            CUniversalObject fire = Uni("firerain", "firerain_title", position, quiet, NewStage("active", Res(Mana, 5), Res(), true, 1f, E_PEOPLE_TYPE.E_WORKER));
            return Repeating(fire, 2, 1);
        }

        /// <summary>The dialog the level opens with and the Red Knight's end dialog, on the level controller as the scene holds it;
        /// the level's portraits run one per line through both dialogs.</summary>
        static void Dialog(Level level, string start, string end)
        {
            level.config.DialogSprites = new[] { Art("d_king"), Art("d_red_knight"), Art("d_king"), Art("d_red_knight") };
            level.config.dialog_key = start;
            level.config.end_dialog_key = end;
            GameObject panel = UI("dialog_panel", level.canvas, false);
            Obj("circle_right", panel);
            GameObject left = UI("bubble_left", panel), right = UI("bubble_right", panel);
            Add<Text>(UI("text", left));
            Add<Text>(UI("text", right));
            Add<CDialog>(level.controller.gameObject, "dialog_panel", panel, "pers_left", Add<Image>(UI("pers_left", panel)),
                "pers_right", Add<Image>(UI("pers_right", panel)), "bubble_left", left, "bubble_right", right);
        }

        // Level 4: the knights. Behind the castle four roads: the Gold Knight spoils the fields in the west, the Red Knight sets the
        // fire places burning in the east, the Green Knight breaks the mill in the north-west, the Black Knight a building or
        // the tree in the north-east; a mummy comes along the far north road to the house. Two mercenaries, the hero and his
        // wife wait at the castle. The level opens with a dialog, and the Red Knight's fall brings the end dialog.
        [Scene("Level_4")]
        static void Level_4()
        {
            Vector3[] points =
            {
                P(0, -6), P(1.5f, -6), P(-1.5f, -6), P(0, -7.5f), P(0, -3),
                P(-4, -3), P(-8, -3), P(-12, -3),
                P(4, -3), P(8, -3), P(12, -3),
                P(0, 1), P(-4, 1), P(-8, 1), P(-12, 1),
                P(4, 1), P(8, 1), P(12, 1),
                P(0, 5), P(-6, 5), P(6, 5), P(10, 5)
            };
            int[] edges = { 0, 1, 0, 2, 0, 3, 0, 4, 4, 5, 5, 6, 6, 7, 4, 8, 8, 9, 9, 10, 4, 11, 11, 12, 12, 13, 13, 14,
                11, 15, 15, 16, 16, 17, 11, 18, 18, 19, 18, 20, 20, 21 };
            Func<int, Vector3> at = i => points[i];
            Level level = LevelBase(points, edges, points[0], 2, Res(Food, 30, Wood, 50, Gold, 60, Mana, 20, Art("sword"), 3, Art("holy_water"), 2),
                new CObective { inventory_name = Art("gold_knight"), need_count = 1, dict_text = "objective_gold_knight" },
                new CObective { inventory_name = Art("red_knight"), need_count = 1, dict_text = "objective_red_knight" },
                new CObective { object_name = "chapel", object_stage = -1, need_count = 1, dict_text = "objective_chapel" });
            level.config.weather = E_WEATHER_TYPE.NIGHT;
            level.config.day_time = 600f;
            level.config.weather_time = 60f;
            level.config.food_upgrade_count = level.config.wood_upgrade_count = level.config.house_upgrade_count = 2;
            Dialog(level, "knights_start_", "knights_end_");

            // a gold mine behind the castle: the gold the chapel and the knights' price take
            Repeating(Uni("gold_mine", "gold_mine_title", P(0, -8.7f), NewStage("active", Res(), Res(Gold, 20), false, 2f, E_PEOPLE_TYPE.E_WORKER),
                NewStage("cooldown", Res(), Res(), false, 8f, E_PEOPLE_TYPE.E_TIME)), 0, 1);
            FoodField(P(-8, -4.2f));
            FoodField(P(-12, -4.2f));
            Firerain(P(8, -4.2f));
            Firerain(P(12, -4.2f));
            Building("mill", P(-8, 2.2f));
            Building("lumbercamp", P(8, 2.2f));
            Building("house", P(10, 6.2f));
            Repeating(Uni("tree", "tree_title", P(12, 2.2f), NewStage("active", Res(), Res(Wood, 10), false, 2f, E_PEOPLE_TYPE.E_WORKER),
                NewStage("stump", Res(), Res(), false, 20f, E_PEOPLE_TYPE.E_TIME)), 0, 1);
            Uni("chapel", "chapel_title", P(-6, 6.2f), NewStage("stage1", Res(Gold, 100), Res(), true, 3f, E_PEOPLE_TYPE.E_WORKER),
                NewStage("stage2", Res(Gold, 100), Res(), true, 3f, E_PEOPLE_TYPE.E_WORKER));

            CEnemy gold = KnightPrefab<EnemyGoldKnight>("gold_knight", 2, Art("sword"));
            CEnemy red = KnightPrefab<EnemyRedKnight>("red_knight", 1, Art("holy_water"));
            CEnemy green = KnightPrefab<EnemyGreenKnight>("green_knight", 0, Art("sword"));
            CEnemy black = KnightPrefab<EnemyBlackKnight>("black_knight", 1, Art("sword"));
            CEnemy mummy = EnemyPrefab<EnemyMummy>("mummy", 3f, 1.5f, go => Body(go, "bandages"), "enemy_type", E_ENEMY_TYPES.ENEMY_MUMMY,
                "first_mummy", Art("first_mummy"));

            EnemyController(new Dictionary<string, Vector3[]>
                {
                    { "gold_path", new[] { at(7), at(6) } },
                    { "red_path", new[] { at(10), at(9) } },
                    { "green_path", new[] { at(14), at(13) } },
                    { "black_path", new[] { at(17), at(16) } },
                    { "mummy_path", new[] { at(19), at(18) } },
                },
                Base("gold_path", gold, 2f, 60f),
                Base("red_path", red, 2f, 60f),
                Base("green_path", green, 20f, 60f),
                Base("black_path", black, 20f, 60f),
                Base("mummy_path", mummy, 3f, 30f));

            Warrior("hero", E_PEOPLE_TYPE.E_HERO, points[0], 1f);
            Unit<CHero>("wife", E_PEOPLE_TYPE.E_WIFE, Art("wife")).transform.position = points[0];
            Warrior("mercenary", E_PEOPLE_TYPE.E_MERCENARY, points[1], 1f);
            Warrior("mercenary", E_PEOPLE_TYPE.E_MERCENARY, points[2], 1f);
            PlayLevel(level);
            WatchEnemies();
        }
    }
}
