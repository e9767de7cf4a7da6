using System;
using System.Collections.Generic;
using System.Linq;
using game;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Anim = UnityEngine.RuntimeAnimatorController;

namespace Example
{
    // The spells of Boss_spell as the levels hold them: Level_5 is the sorcerer's castle, whose timed stages cast his
    // curses; Level_6 is the valley of altars, whose stages lend their spells to the player. Each spell is wired as a
    // scene file wires it: to a stage's StartInteraction or EndInteraction, with its static argument where it takes one.
    public static partial class Scenes
    {
        // ---- parts the spell, dragon and helper levels share ----

        /// <summary>A stage that runs by itself for the given seconds.</summary>
        public static Stage TimedStage(string name, float seconds)
        {
            return NewStage(name, Res(), Res(), false, seconds, E_PEOPLE_TYPE.E_TIME);
        }

        /// <summary>A stage no worker works and no click ends: only a script moves the object on.</summary>
        public static Stage StillStage(string name, bool danger = false)
        {
            Stage s = NewStage(name, Res(), Res(), false, 0f);
            s.not_press = true;
            s.danger = danger;
            return s;
        }

        /// <summary>The scene wires the stage's end to a method, with its static argument if it takes one.</summary>
        public static Stage WhenEnds(Stage s, Delegate call, params object[] argument)
        {
            WireEvent(s.interaction.EndInteraction, call, argument);
            return s;
        }

        public static Stage WhenStarts(Stage s, Delegate call, params object[] argument)
        {
            WireEvent(s.interaction.StartInteraction, call, argument);
            return s;
        }

        public static void WireEvent(UnityEventBase e, Delegate call, params object[] argument)
        {
            if (argument.Length == 0)
                e.AddPersistentListener(call);
            else
                e.AddPersistentListener(call, argument[0]);
        }

        /// <summary>An animator controller whose states a script plays by name; a state named as a trigger is entered by it.</summary>
        public static Anim Clips(params string[] states)
        {
            var c = new Anim();
            foreach (string s in states)
                c.AddState(s, 1f, true);
            foreach (string s in states.Skip(1))
                c.AddTransition(null, s, -1, Anim.Trigger(s));
            return c;
        }

        /// <summary>An Exclamation that shows the sign while its events say so.</summary>
        public static Exclamation Warns(GameObject holder, GameObject sign, bool resourceMonitoring)
        {
            var warn = Add<Exclamation>(holder, "resource_monitoring", resourceMonitoring, "enable_events", new UnityEvent(), "disable_events", new UnityEvent());
            warn.enable_events.AddPersistentListener(new Action<bool>(sign.SetActive), true);
            warn.disable_events.AddPersistentListener(new Action<bool>(sign.SetActive), false);
            return warn;
        }

        // What the holder of harmful spells has: the red mark a spell copies onto each target, the fireball it drops on
        // bridges, and the warning sign its Exclamation shows while a spell is coming.
        static Exclamation SpellWarning(GameObject holder)
        {
            GameObject indicator = Obj("indicator_red", holder, false);
            Add<SpriteRenderer>(indicator, "sprite", Art("indicator_red"));
            Add<Animator>(Obj("image", indicator), "runtimeAnimatorController", Clips("idle", "enable", "disable"));
            GameObject fireball = Obj("fireball", holder, false);
            Add<Animator>(Obj("fire", fireball), "runtimeAnimatorController", Clips("idle", "fall"));
            GameObject sign = Obj("warning", holder, false);
            Add<SpriteRenderer>(sign, "sprite", Art("warning"));
            return Warns(holder, sign, false);
        }

        /// <summary>The ice a frozen worker stands in: a worker breaks it for mana; its timing shows the thaw.</summary>
        public static CUniversalObject IceBlockPrefab()
        {
            CUniversalObject ice = Uni("ice_block", "ice_block_title", new Vector3(0f, -40f, 0f),
                NewStage("press_stage", Res(Mana, 5), Res(), true, 2f, E_PEOPLE_TYPE.E_WORKER));
            Add<Slider>(UI("freeze_timing", ice.gameObject));
            return Host.Prefab(ice);
        }

        /// <summary>A fire pillar: it lights by itself after a long while ("disable"), or sooner when a spell or a dragon
        /// lights it; a worker puts it out for mana ("active"). Its fireball flies to its fire.</summary>
        public static CUniversalObject FirePillar(string goName, Vector3 position)
        {
            var pillar = new List<Stage>();
            for (int k = 0; k < 3; k++)
            {
                pillar.Add(TimedStage("disable", 150f));
                pillar.Add(NewStage("active", Res(Mana, 5), Res(), true, 2f, E_PEOPLE_TYPE.E_WORKER));
            }
            CUniversalObject firerain = Uni("firerain", "firerain_title", position, pillar.ToArray());
            firerain.name = goName;
            Add<ParticleSystem>(Obj("fireball", firerain.gameObject));
            Obj("fire", firerain.gameObject).transform.localPosition = new Vector3(0f, 0.5f, 0f);
            return firerain;
        }

        // A building that stands built and can be upgraded once (UpgradeBuilding), as a saved level holds it
        // (current_upgrade 0): its "build" stage's end raises the upgrade; the Exclamation shows when it can be paid.
        static UpgradeBuilding Upgradable(string name, Vector3 position, ResourceList price, ResourceList upgradePrice)
        {
            CUniversalObject uni = Uni(name, name + "_title", position, NewStage("build", price, Res(), false, 2f, E_PEOPLE_TYPE.E_WORKER), StillStage("done"));
            GameObject go = uni.gameObject;
            GameObject indicator = Obj("indicator", go);
            Add<SpriteRenderer>(Obj("up_image", indicator), "enabled", false);
            Add<SpriteRenderer>(Obj("build_image", indicator));
            GameObject sign = Obj("exclamation", go, false);
            Add<SpriteRenderer>(sign, "sprite", Art("exclamation"));
            Warns(go, sign, true);
            UpgradeBuilding up = Add<UpgradeBuilding>(go, "upgrades", new List<UpgradeConfig> { new UpgradeConfig { price = upgradePrice, new_work_time = 2f } },
                "objective_images", new List<Sprite> { Art(name + "_built"), Art(name + "_upgraded") }, "buildplace_objective", Art("buildplace"),
                "max_upgr_objective", Art(name + "_max"), "current_upgrade", 0);
            WhenEnds(uni.config.arr_stage[0], new Action(up.incUpgrade));
            return up;
        }

        /// <summary>A building whose workers work inside it (YankeeBuilding): one work place, sent by its button.</summary>
        static YankeeBuilding Workshop(string name, Vector3 position, Sprite product)
        {
            GameObject go = Upgradable(name, position, Res(Wood, 10), Res(Wood, 10, Gold, 10)).gameObject;
            Add<Slider>(UI("queue_timing", go));
            Add<Canvas>(UI("build_canvas", go), "enabled", false);
            GameObject canvas = UI("canvas", go);
            Add<Canvas>(canvas);
            var work = new Stage[5];
            for (int i = 0; i < work.Length; i++)
                work[i] = NewStage("work", Res(), Res(), false, 600f, E_PEOPLE_TYPE.E_WORKER);
            CUniversalObject place = Uni(name + "_work", name + "_title", position + new Vector3(0f, -0.5f, 0f), work);
            GameObject buttonGo = UI(name + "_button", canvas);
            Button button = Add<Button>(buttonGo);
            Add<ButtonBubble>(buttonGo, "title", "add_worker");
            Image image = Add<Image>(UI("image", buttonGo));
            Image marker = Add<Image>(UI("marker", buttonGo));
            marker.enabled = false;
            YankeeBuilding building = Add<YankeeBuilding>(go, "resource", product, "helper_object", place, "work_animations", new List<GameObject>(),
                "workplaces", new List<WorkerPlaceInBuilding> { new WorkerPlaceInBuilding { uni_object = place, button = button, button_image = image, button_marker = marker } });
            WireEvent(button.onClick, new Action<Button>(building.buttonPress), button);
            return building;
        }

        /// <summary>A tower that shoots the enemies in its radar while built.</summary>
        static Tower Watchtower(Vector3 position)
        {
            GameObject go = Upgradable("tower", position, Res(Wood, 10), Res(Gold, 10)).gameObject;
            GameObject bullet = Obj("bullet", go);
            Add<SpriteRenderer>(bullet, "enabled", false);
            CircleCollider2D radar = Add<CircleCollider2D>(Obj("radar", go), "radius", 3f);
            SpriteRenderer radarImage = Add<SpriteRenderer>(Obj("radar_image", go));
            return Add<Tower>(go, "bullet", bullet, "radar", radar, "radar_image", radarImage, "damage", new List<float> { 5f, 10f },
                "shot_sound", Clip("shot"), "start_fire_interaction", new UnityEvent(), "end_fire_interaction", new UnityEvent());
        }

        // An altar: the hero lights it for mana (press_stage), its spell works while active_stage runs, then it
        // recharges (default_stage) and is ready again (the round loops). A one-shot spell is wired to press_stage's end,
        // a lasting one to active_stage's start (true) and end (false).
        static CUniversalObject Altar(string name, Vector3 position, int mana, float active, float recharge)
        {
            var stages = new List<Stage> { NewStage("press_stage", Res(Mana, mana), Res(), false, 1f, E_PEOPLE_TYPE.E_HERO) };
            if (active > 0f)
                stages.Add(TimedStage("active_stage", active));
            stages.Add(TimedStage("default_stage", recharge));
            CUniversalObject altar = Uni(name, name + "_title", position, stages.ToArray());
            Loop(altar, stages.Count);
            Add<SpriteRenderer>(Obj("indicator", altar.gameObject), "sprite", Art("altar_ready"));
            return altar;
        }

        static void WireAltar(CUniversalObject altar, Action<bool> spell)
        {
            foreach (Stage s in altar.config.arr_stage.Where(s => s.StageName == "active_stage"))
                WhenEnds(WhenStarts(s, spell, true), spell, false);
        }

        static void WireAltar(CUniversalObject altar, params Action[] spells)
        {
            foreach (Stage s in altar.config.arr_stage.Where(s => s.StageName == "press_stage"))
                foreach (Action spell in spells)
                    WhenEnds(s, spell);
        }


        static string FrozenWorkers()
        {
            return CUnitController.Instance ? CUnitController.Instance.getWorkers().Count(w => w.GetComponent<WorkerIceBlock>()) + " frozen" : "";
        }

        // ---- Level 5: the sorcerer's castle ----

        // The castle at the bottom; west, a built bridge to the gold mine; east, a tower, a broken bridge to a chest, and north-east the village
        // that the sorcerer's global warming keeps iced; in the middle the mill and, north, two fire pillars below the
        // sorcerer. His timed stages cast, in turn: the bridges broken, the towers blown up, an earthquake, silence on
        // the altars, the harvest of life and a fire rain. Beating them all and opening the mine wins.
        [Scene("Level_5")]
        static void Level_5()
        {
            var points = new[]
            {
                new Vector3(0f, -6f, 0f), new Vector3(1f, -6f, 0f), new Vector3(-1f, -6f, 0f), new Vector3(2f, -6f, 0f),
                new Vector3(0f, -3f, 0f), new Vector3(-5f, -3f, 0f), new Vector3(-5f, 0f, 0f), new Vector3(-5f, 4f, 0f),
                new Vector3(5f, -3f, 0f), new Vector3(0f, 1f, 0f), new Vector3(5f, 2f, 0f), new Vector3(-2f, 5f, 0f),
                new Vector3(2f, 5f, 0f), new Vector3(0f, 8f, 0f), new Vector3(8f, 6f, 0f), new Vector3(7.5f, -3f, 0f), new Vector3(10f, -3f, 0f)
            };
            int[] edges = { 0, 1, 0, 2, 0, 3, 0, 4, 4, 5, 5, 6, 6, 7, 4, 8, 4, 9, 8, 10, 9, 11, 9, 12, 11, 13, 12, 13, 10, 14, 8, 15, 15, 16 };
            Level level = LevelBase(points, edges, points[0], 3, Res(Food, 20, Wood, 30, Gold, 10, Mana, 30),
                new CObective { object_name = "sorcerer", object_stage = -1, need_count = 1, dict_text = "objective_sorcerer" },
                new CObective { object_name = "gold_mine", object_stage = -1, need_count = 1, dict_text = "objective_gold_mine" });
            Set(level.config, "weather", E_WEATHER_TYPE.NIGHT);
            Set(level.config, "day_time", 40f);
            Set(level.config, "weather_time", 30f);
            Set(level.config, "food_upgrade_count", 1);
            Set(level.config, "wood_upgrade_count", 1);
            Set(level.config, "tower_upgrade_count", 1);
            EnemyController(new Dictionary<string, Vector3[]>());
            CUniversalObject iceBlock = IceBlockPrefab();

            var bridges = new List<CUniversalObject>();
            foreach (int i in new[] { 6, 15 })
            {
                CUniversalObject bridge = Uni("bridge", "bridge_title", points[i] + new Vector3(0.5f, 0f, 0f),
                    NewStage("stage1", Res(Wood, 10), Res(), true, 3f, E_PEOPLE_TYPE.E_WORKER));
                bridge.name = "bridge_" + i;
                bridge.config.arr_stage[0].danger = true;
                Add<SpriteRenderer>(Obj("broken", bridge.gameObject), "sprite", Art("bridge_broken"), "enabled", i == 15);
                Add<SpriteRenderer>(Obj("full", bridge.gameObject), "sprite", Art("bridge_full"), "enabled", i == 6);
                bridges.Add(bridge);
            }
            bridges[0].config.current_stage = -1;
            Uni("chest", "chest_title", points[16] + new Vector3(0.5f, 0.5f, 0f), NewStage("stage1", Res(), Res(Gold, 20), true, 1f, E_PEOPLE_TYPE.E_WORKER));
            Uni("gold_mine", "gold_mine_title", points[7] + new Vector3(0.5f, 0.5f, 0f),
                NewStage("stage1", Res(Wood, 10), Res(Gold, 30), false, 3f, E_PEOPLE_TYPE.E_WORKER));
            Tower tower = Watchtower(points[8] + new Vector3(1f, 0.5f, 0f));
            YankeeBuilding mill = Workshop("mill", points[9] + new Vector3(1.5f, 0f, 0f), Food);
            CUniversalObject speedAltar = Altar("speed_altar", points[10] + new Vector3(1f, 0f, 0f), 10, 20f, 20f);
            WireAltar(speedAltar, new Action<bool>(Add<SpeedUpController>(speedAltar.gameObject).enableAltar));
            FirePillar("firerain_11", points[11] + new Vector3(0f, 0.5f, 0f));
            FirePillar("firerain_12", points[12] + new Vector3(0f, 0.5f, 0f));

            // the village the warming keeps iced: its lumber camp and the warming, thawed for mana until the night
            GameObject village = Obj("north_village");
            YankeeBuilding camp = Workshop("lumbercamp", points[14] + new Vector3(1f, 0.5f, 0f), Wood);
            camp.transform.SetParent(village.transform, true);
            var thaw = new List<Stage>();
            for (int k = 0; k < 2; k++)
            {
                thaw.Add(NewStage("thaw", Res(Mana, 10), Res(), false, 3f, E_PEOPLE_TYPE.E_WORKER));
                thaw.Add(TimedStage("warm", 60f));
            }
            CUniversalObject warming = Uni("warming", "warming_title", points[14] + new Vector3(-1f, 1f, 0f), thaw.ToArray());
            warming.transform.SetParent(village.transform, true);
            GameObject iceBlocks = Obj("ice_blocks", warming.gameObject);
            Add<Animator>(Obj("ice", iceBlocks), "runtimeAnimatorController", Clips("hidden", "show", "hide"));
            GlobalWarming warm = Add<GlobalWarming>(warming.gameObject, "IceblockPrefab", iceBlock);
            foreach (Stage s in warming.config.arr_stage)
                WhenEnds(s, s.StageName == "thaw" ? new Action(warm.unFreeze) : new Action(warm.freeze));

            // the sorcerer: each timed stage casts one curse when it ends, the silence lasts its stage; each curse has
            // its holder with the warning it shows while the curse comes
            CUniversalObject sorcerer = Uni("sorcerer", "sorcerer_title", points[13] + new Vector3(0f, 1f, 0f),
                TimedStage("curse_bridges", 20f), TimedStage("curse_towers", 20f), TimedStage("curse_quake", 20f),
                TimedStage("curse_silence", 20f), TimedStage("curse_harvest", 20f), TimedStage("curse_fire", 20f));
            Stage[] curse = sorcerer.config.arr_stage;
            var signs = new List<GameObject>();
            Func<string, GameObject> holder = name =>
            {
                GameObject h = Obj(name, sorcerer.gameObject);
                SpellWarning(h);
                signs.Add(h.transform.Find("warning").gameObject);
                return h;
            };
            WhenEnds(curse[0], new Action(Add<BreakBridges>(holder("break_bridges")).enableAltar));
            WhenEnds(curse[1], new Action(Add<MagicFougas>(holder("magic_fougas")).enableAltar));
            WhenEnds(curse[2], new Action(Add<Earthquake>(holder("earthquake")).enableAltar));
            var silence = new Action<bool>(Add<MagicSilence>(holder("magic_silence")).enableAltar);
            WhenEnds(WhenStarts(curse[3], silence, true), silence, false);
            WhenEnds(curse[4], new Action(Add<HarvestOfLife>(holder("harvest_of_life"), "iceblock_prefab", iceBlock).enableAltar));
            WhenEnds(curse[5], new Action(Add<Firerain>(holder("fire_rain")).enableAltar));

            CHero hero = Unit<CHero>("hero", E_PEOPLE_TYPE.E_HERO, Art("hero"));
            hero.transform.position = points[0];
            PlayLevel(level);
            Show("sorcerer's warning", () => string.Join(", ", signs.Where(w => w.activeSelf).Select(w => w.transform.parent.name)));
            Show("bridges", () => string.Join(", ", bridges.Select(b => b.name + (b.config.current_stage == -1 ? " whole" : " broken"))));
            Show("tower", () => (tower.GetComponent<UpgradeBuilding>().Upgrade >= 0 ? "built" : "broken") + (tower.isEnabled() ? ", shooting" : ", silent"));
            Show("mill", () => mill.GetComponent<UpgradeBuilding>().Upgrade >= 0 ? "built" : "broken");
            Show("speed altar", () => speedAltar.GetComponent<Collider2D>().enabled ? "can be lit" : "silenced");
            Show("village", () => camp.GetComponent<Collider2D>().enabled ? "thawed" : "iced");
            Show("workers", FrozenWorkers);
        }

        // ---- Level 6: the valley of altars ----

        // The castle at the bottom with two rows of altars below it; west a tree and, past a lake, an island with a
        // chest; east a field and the gold mine; two fires burn by the crossroads; a bonfire in the middle, on the
        // way of the skeletons from their camp in the north, where two villagers stand frozen in ice.
        [Scene("Level_6")]
        static void Level_6()
        {
            var points = new[]
            {
                new Vector3(0f, -6f, 0f), new Vector3(1f, -6f, 0f), new Vector3(-1f, -6f, 0f), new Vector3(2f, -6f, 0f),
                new Vector3(0f, -3f, 0f), new Vector3(-5f, -3f, 0f), new Vector3(5f, -3f, 0f), new Vector3(0f, 1f, 0f),
                new Vector3(-5f, 1f, 0f), new Vector3(-5f, 5f, 0f), new Vector3(5f, 2f, 0f), new Vector3(0f, 5f, 0f),
                new Vector3(3f, 5f, 0f), new Vector3(-2f, 7f, 0f), new Vector3(-3f, -1f, 0f), new Vector3(3f, -1f, 0f),
                new Vector3(-5f, -8.5f, 0f), new Vector3(5f, -8.5f, 0f)
            };
            int[] edges = { 0, 1, 0, 2, 0, 3, 0, 4, 4, 5, 4, 6, 4, 7, 5, 8, 8, 9, 7, 11, 6, 10, 11, 12, 11, 13, 4, 14, 4, 15, 2, 16, 3, 17 };
            Level level = LevelBase(points, edges, points[0], 3, Res(Food, 20, Wood, 30, Gold, 0, Mana, 100),
                new CObective { object_name = "chest", object_stage = -1, need_count = 1, dict_text = "objective_chest" },
                new CObective { object_name = "fire", object_stage = -1, need_count = 2, dict_text = "objective_fires" });
            Set(level.config, "weather", E_WEATHER_TYPE.NIGHT);
            Set(level.config, "day_time", 60f);
            Set(level.config, "weather_time", 40f);
            Vector3[] raid = { points[11], points[7], points[11] };
            CEnemyController enemies = EnemyController(new Dictionary<string, Vector3[]> { { "skeleton", raid }, { "ghost", raid } },
                Base("skeleton", EnemyPrefab<CEnemy>("skeleton", 10f, 1.5f, null), 3f, 20f),
                Base("ghost", EnemyPrefab<CEnemy>("ghost", 10f, 1.5f, null, "immune_type", IMMUNE_TYPE.ONLY_ALTAR_SPELL), 4f, 20f));
            CUniversalObject iceBlock = IceBlockPrefab();
            CWorker workerPrefab = Get<CWorker>(UnityEngine.Object.FindObjectOfType<CUnitController>(), "WorkerPrefrab");
            CWorker mercenary = Unit<CWorker>("mercenary", E_PEOPLE_TYPE.E_MERCENARY, Art("mercenary"));
            Add<FightingWeapon>(mercenary.gameObject, "damage", 0.5f);
            Host.Prefab(mercenary);

            CUniversalObject tree = Uni("tree", "tree_title", points[5] + new Vector3(-1f, 0f, 0f),
                NewStage("stage1", Res(), Res(Wood, 10), false, 2f, E_PEOPLE_TYPE.E_WORKER), TimedStage("inactive", 90f),
                NewStage("stage1", Res(), Res(Wood, 10), false, 2f, E_PEOPLE_TYPE.E_WORKER), TimedStage("inactive", 90f),
                NewStage("stage1", Res(), Res(Wood, 10), false, 2f, E_PEOPLE_TYPE.E_WORKER));
            Add<Animator>(tree.transform.Find("main_image").gameObject, "runtimeAnimatorController", Clips("idle", "grow", "stop"));
            CUniversalObject field = Uni("food_field", "field_title", points[6] + new Vector3(1f, 0f, 0f),
                NewStage("stage1", Res(Wood, 5), Res(Food, 10), true, 2f, E_PEOPLE_TYPE.E_WORKER), TimedStage("cooldown", 30f),
                NewStage("stage2", Res(), Res(Food, 10), true, 2f, E_PEOPLE_TYPE.E_WORKER));
            Obj("leafs", field.gameObject, false);
            CUniversalObject mine = Uni("gold_mine", "gold_mine_title", points[10] + new Vector3(0.5f, 0.5f, 0f),
                NewStage("active1", Res(), Res(Gold, 20), false, 3f, E_PEOPLE_TYPE.E_WORKER), StillStage("empty"));
            CImageHolder mineImage = Add<CImageHolder>(mine.transform.Find("main_image").gameObject, "Sprites", new List<Sprite> { Art("gold_mine"), Art("gold_mine_empty") });
            WhenEnds(mine.config.arr_stage[0], new Action(mineImage.NextSprite));
            Add<ParticleSystem>(Obj("gold_anim", mine.gameObject));
            var water = new List<Stage>();
            for (int k = 0; k < 3; k++)
            {
                water.Add(StillStage("water", true));
                water.Add(StillStage("ice"));
            }
            CUniversalObject lake = Uni("lake", "lake_title", points[8] + new Vector3(0.5f, 0f, 0f), water.ToArray());
            lake.transform.Find("main_image").GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0f);
            Uni("chest", "chest_title", points[9] + new Vector3(0.5f, 0.5f, 0f), NewStage("stage1", Res(), Res(Gold, 30), true, 1f, E_PEOPLE_TYPE.E_WORKER));
            foreach (int i in new[] { 14, 15 })
            {
                Stage burning = TimedStage("burning", 120f);
                burning.danger = true;
                Uni("fire", "fire_title", points[i] + new Vector3(0f, 0.5f, 0f), burning).name = "fire_" + i;
            }
            var villagers = new List<CUniversalObject>();
            foreach (int i in new[] { 12, 13 })
            {
                CUniversalObject ice = Uni("ice", "ice_title", points[i] + new Vector3(0.5f, 0.5f, 0f), TimedStage("frozen", 150f));
                ice.name = "ice_" + i;
                Obj("offset_point", ice.gameObject).transform.localPosition = new Vector3(-0.5f, -0.5f, 0f);
                WhenEnds(ice.config.arr_stage[0], new Action(Add<AddWorker>(ice.gameObject, "WorkerPrefrab", workerPrefab, "anim_name", "idle1").add));
                villagers.Add(ice);
            }

            // the bonfire: a worker keeps it burning while the stock pays wood; its radar burns the enemies in it
            var burn = new Stage[4];
            for (int k = 0; k < burn.Length; k++)
                burn[k] = NewStage("burn", Res(), Res(), false, 600f, E_PEOPLE_TYPE.E_WORKER);
            CUniversalObject fireplace = Uni("bonfire", "bonfire_title", points[7] + new Vector3(1f, 0f, 0f), burn);
            GameObject bonfireGo = fireplace.gameObject;
            CircleCollider2D radar = Add<CircleCollider2D>(Obj("radar", bonfireGo), "radius", 3.5f);
            Add<Animator>(Obj("fire_halo_new", bonfireGo), "runtimeAnimatorController", Clips("idle"));
            GameObject canvas = UI("canvas", bonfireGo);
            Add<Canvas>(canvas);
            GameObject button = UI("fire_button", canvas);
            Add<ButtonBubble>(button, "title", "add_worker");
            Bonfire bonfire = Add<Bonfire>(bonfireGo, "button_image", Add<Image>(UI("image", button)), "button_marker", Add<SpriteRenderer>(Obj("marker", bonfireGo), "enabled", false),
                "radar", radar, "radar_image", Add<SpriteRenderer>(Obj("radar_image", bonfireGo)), "resource", Wood, "resource_count", 1);
            WireEvent(Add<Button>(button).onClick, new Action(bonfire.buttonPress));

            // the altars
            Func<string, float, float, CUniversalObject> altar = (name, active, x) => Altar(name, new Vector3(x, -9f, 0f), 10, active, 20f);
            CUniversalObject kill = altar("kill_altar", 0f, -9f);
            WireAltar(kill, Add<KillAllEnemies>(kill.gameObject, "weather_sprite", Art("daylight"), "reset_enemies_respawn", true).enableAltar);
            CUniversalObject freeze = altar("freeze_altar", 15f, -7f);
            WireAltar(freeze, new Action<bool>(Add<FreezeEnemy>(freeze.gameObject, "iceblock_prefab", iceBlock).enableAltar));
            CUniversalObject super = altar("mercenary_altar", 15f, -5f);
            WireAltar(super, new Action<bool>(Add<SuperMercenary>(super.gameObject, "warrior_prefab", mercenary).enableAltar));
            CUniversalObject speed = altar("speed_altar", 15f, -3f);
            WireAltar(speed, new Action<bool>(Add<SpeedUpController>(speed.gameObject).enableAltar));
            CUniversalObject grow = altar("field_altar", 15f, 3f);
            WireAltar(grow, new Action<bool>(Add<SpeedGrowField>(grow.gameObject).enableAltar));
            CUniversalObject frost = altar("lake_altar", 15f, 5f);
            WireAltar(frost, new Action<bool>(Add<FrozenLake>(frost.gameObject).enableAltar));
            CUniversalObject water0 = altar("fire_altar", 0f, 7f);
            WireAltar(water0, Add<ExtinguishFires>(water0.gameObject).enableAltar);
            CUniversalObject thaw = altar("ice_altar", 0f, 9f);
            WireAltar(thaw, Add<UnfreezeWorker>(thaw.gameObject).enableAltar);
            CUniversalObject gold = Altar("gold_altar", new Vector3(-7f, -11f, 0f), 10, 0f, 20f);
            WireAltar(gold, Add<GrowUpGold>(gold.gameObject).grow);
            CUniversalObject forest = Altar("tree_altar", new Vector3(-4f, -11f, 0f), 10, 0f, 20f);
            WireAltar(forest, Add<GrowUpTree>(forest.gameObject).grow);
            CUniversalObject night = Altar("dragon_altar", new Vector3(5f, -11f, 0f), 10, 0f, 20f);
            GameObject dragon = Obj("peaceful_dragon");
            Add<ParticleSystem>(Obj("fire", dragon));
            Add<Animator>(Obj("image", dragon), "runtimeAnimatorController", Clips("default", "attack"));
            WireAltar(night, Add<DragonAltar>(night.gameObject, "weather_sprite", Art("nightfall")).resetWeather, Add<PeacefulDragon>(dragon, "speed", 8f).StartDragon);

            CHero hero = Unit<CHero>("hero", E_PEOPLE_TYPE.E_HERO, Art("hero"));
            Add<FightingWeapon>(hero.gameObject, "damage", 1f);
            hero.transform.position = points[0];
            PlayLevel(level);
            Show("enemies", () => string.Join(", ", enemies.getAllEnemies().Select(e => e.name.Replace("(Clone)", "") + (e.isFreedom() ? " walking" : " frozen"))));
            Show("bonfire", () => bonfire.GetComponent<CUniversalObject>().getFirstWorker() ? "burning" : "out");
            Show("time", () => CLevelTiming.Instance.DayOrNight ? "day" : "night");
            Show("hero's damage", () => hero.GetComponent<FightingWeapon>().damage);
            Show("workers' speed", () => CUnitController.Instance.default_speed);
            Show("field's cooldown", () => field.config.arr_stage[1].WorkTime);
            Show("villagers", () => villagers.Count(v => v.config.current_stage == -1) + " thawed");
            Show("dragon", () => dragon.transform.position.x < -5f ? "away" : dragon.transform.position.x > 9.5f ? "gone by" : "flying over");
        }
    }
}
