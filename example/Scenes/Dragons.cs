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
    // The dragons' valley (Level_7): four dragons fly between their places and attack the zone under each, until the
    // workers man the trap of each and bring it down; a herald flies its scripted way when the horn sounds.
    // Anubis's temple (Level_8): Anubis burns a fire pillar or freezes a worker on his timers; a mirror stuns him,
    // and each strike of the hero while he is stunned costs him a life; at the last his gate opens.
    public static partial class Scenes
    {
        /// <summary>A dragon's animator controller: idle, flying (RunProces), attacking, hurt while its trap is worked, fallen.</summary>
        public static Anim DragonAnimator()
        {
            var c = new Anim().AddState("Idle", 1f, true).AddState("RunProces", 1f, true).AddState("Attack", 1f).AddState("Damage", 1f, true).AddState("Fall", 1f, true);
            c.AddTransition(null, "RunProces", -1, Anim.Trigger("Move"));
            c.AddTransition(null, "Idle", -1, Anim.Trigger("Stop"));
            c.AddTransition(null, "Attack", -1, Anim.Trigger("Attack"));
            c.AddTransition("Attack", "Idle", 1f);
            c.AddTransition(null, "Damage", -1, Anim.Trigger("TakeDamage"), Anim.When("TakeDamageDirection", Anim.Mode.Greater, 0f));
            c.AddTransition(null, "Fall", -1, Anim.Trigger("TakeDamage"), Anim.When("TakeDamageDirection", Anim.Mode.Equals, 0f));
            c.AddTransition("Damage", "Idle", -1, Anim.When("TakeDamageDirection", Anim.Mode.Less, 0f));
            return c;
        }

        /// <summary>The zone a dragon attacks, with the danger mark it shows before the attack.</summary>
        static Collider2D DragonZone(string name, Vector3 center, float size)
        {
            GameObject zone = Obj(name);
            zone.transform.position = center;
            Add<SpriteRenderer>(Obj("danger_zone", zone, false), "sprite", Art("danger_zone"));
            return Add<BoxCollider2D>(zone, "size", new Vector2(size, size));
        }

        // A dragon as the scene holds it: its places (Place_i, Direction_i; one more than its zones, the last where it
        // falls), its image with the animator and the jaw bone, its cooldown slider; its trap is the object named trap.
        static T DragonOf<T>(string name, string trap, Vector3[] places, params Collider2D[] zones) where T : Dragon
        {
            GameObject dragon = Obj(name);
            dragon.transform.position = places[0];
            GameObject image = Obj("image", dragon);
            Add<SpriteRenderer>(image, "sprite", Art(name));
            Add<Animator>(image, "runtimeAnimatorController", DragonAnimator());
            Obj("Bone_007", image).transform.localPosition = new Vector3(-1f, 0.5f, 0f);
            Add<Slider>(UI("cooldown", dragon));
            for (int i = 0; i < places.Length; i++)
            {
                Obj("Place_" + i, dragon).transform.position = places[i];
                Obj("Direction_" + i, dragon).transform.position = places[i] + new Vector3(0f, -1f, 0f);
            }
            return Add<T>(dragon, "UniObjName", trap, "pauseTime", 10f, "speed", 5f, "Colliders", new List<Collider2D>(zones));
        }

        // The trap that brings a dragon down: workers man it (the dragon is hurt while they do); when they are done the
        // dragon falls (the fall stage's start), and its landing ends that stage.
        static CUniversalObject DragonTrap(string name, Vector3 position, Dragon dragon)
        {
            return Uni(name, "dragon_trap_title", position, NewStage("shoot", Res(Wood, 5), Res(), false, 6f, E_PEOPLE_TYPE.E_WORKER),
                WhenStarts(TimedStage("fall", 60f), new Action(dragon.takeDown)));
        }

        static GameObject Marker(string name, Vector3 position)
        {
            GameObject go = Obj(name);
            go.transform.position = position;
            return go;
        }

        // ---- Level 7: the dragons' valley ----

        // The castle at the bottom; west the red dragon's fire pillars, east the green dragon's field and tree, north
        // the black dragon's mill and house, north-west the blue dragon's wood. Each dragon's trap stands on the way to
        // its land. The watchman's horn calls the herald, who lands before the castle and flies off.
        [Scene("Level_7")]
        static void Level_7()
        {
            var points = new[]
            {
                new Vector3(0f, -6f, 0f), new Vector3(1f, -6f, 0f), new Vector3(-1f, -6f, 0f), new Vector3(2f, -6f, 0f),
                new Vector3(0f, -3f, 0f), new Vector3(-5f, -3f, 0f), new Vector3(-8f, 0f, 0f), new Vector3(-5f, 1f, 0f),
                new Vector3(5f, -3f, 0f), new Vector3(8f, -1f, 0f), new Vector3(5f, 1f, 0f), new Vector3(0f, 2f, 0f),
                new Vector3(-2f, 4f, 0f), new Vector3(2f, 4f, 0f), new Vector3(-6f, 5f, 0f)
            };
            int[] edges = { 0, 1, 0, 2, 0, 3, 0, 4, 4, 5, 5, 6, 5, 7, 4, 8, 8, 9, 8, 10, 4, 11, 11, 12, 11, 13, 11, 14 };
            Level level = LevelBase(points, edges, points[0], 3, Res(Food, 20, Wood, 40, Gold, 10, Mana, 20),
                new CObective { object_name = "red_trap", object_stage = -1, need_count = 1, dict_text = "objective_red_dragon" },
                new CObective { object_name = "green_trap", object_stage = -1, need_count = 1, dict_text = "objective_green_dragon" },
                new CObective { object_name = "black_trap", object_stage = -1, need_count = 1, dict_text = "objective_black_dragon" },
                new CObective { object_name = "blue_trap", object_stage = -1, need_count = 1, dict_text = "objective_blue_dragon" });
            Set(level.config, "food_upgrade_count", 1);
            Set(level.config, "house_upgrade_count", 1);
            CUniversalObject iceBlock = IceBlockPrefab();

            FirePillar("firerain_6", points[6] + new Vector3(0f, 0.5f, 0f));
            FirePillar("firerain_7", points[7] + new Vector3(0f, 0.5f, 0f));
            Uni("food_field", "field_title", points[9] + new Vector3(1f, 0f, 0f),
                NewStage("stage1", Res(Wood, 5), Res(Food, 10), true, 10f, E_PEOPLE_TYPE.E_WORKER), TimedStage("cooldown", 20f),
                NewStage("stage2", Res(), Res(Food, 10), true, 10f, E_PEOPLE_TYPE.E_WORKER));
            Uni("tree", "tree_title", points[10] + new Vector3(0f, 1f, 0f),
                NewStage("stage1", Res(), Res(Wood, 10), false, 6f, E_PEOPLE_TYPE.E_WORKER), TimedStage("inactive", 60f),
                NewStage("stage1", Res(), Res(Wood, 10), false, 6f, E_PEOPLE_TYPE.E_WORKER));
            Workshop("mill", points[12] + new Vector3(-1.5f, 0f, 0f), Food);
            Workshop("house", points[13] + new Vector3(1.5f, 0f, 0f), Gold);
            Uni("wood", "wood_title", points[14] + new Vector3(-1f, 0f, 0f),
                NewStage("stage1", Res(), Res(Wood, 20), false, 8f, E_PEOPLE_TYPE.E_WORKER), NewStage("stage2", Res(), Res(Wood, 20), false, 8f, E_PEOPLE_TYPE.E_WORKER));

            var dragons = new List<Dragon>
            {
                DragonOf<RedDragon>("red_dragon", "red_trap", new[] { new Vector3(-10f, -2f, 0f), new Vector3(-3f, 3f, 0f), new Vector3(-7f, -6f, 0f) },
                    DragonZone("red_zone_0", points[6], 3f), DragonZone("red_zone_1", points[7], 3f)),
                DragonOf<GreenDragon>("green_dragon", "green_trap", new[] { new Vector3(10f, 2f, 0f), new Vector3(3f, 3f, 0f), new Vector3(8f, -6f, 0f) },
                    DragonZone("green_zone_0", points[9] + new Vector3(1f, 0f, 0f), 3f), DragonZone("green_zone_1", points[10] + new Vector3(0f, 1f, 0f), 3f)),
                DragonOf<BlackDragon>("black_dragon", "black_trap", new[] { new Vector3(-3f, 7f, 0f), new Vector3(3f, 7f, 0f), new Vector3(0f, 9f, 0f) },
                    DragonZone("black_zone_0", points[12] + new Vector3(-1.5f, 0f, 0f), 3f), DragonZone("black_zone_1", points[13] + new Vector3(1.5f, 0f, 0f), 3f)),
                DragonOf<BlueDragon>("blue_dragon", "blue_trap", new[] { new Vector3(-9f, 8f, 0f), new Vector3(-3f, 6f, 0f), new Vector3(-10f, 3f, 0f) },
                    DragonZone("blue_zone_0", points[14] + new Vector3(-1f, 0f, 0f), 3f), DragonZone("blue_zone_1", points[12], 2f))
            };
            Set(dragons[1], "iceblock_prefab", iceBlock);
            Set(dragons[3], "IceblockPrefab", iceBlock);
            Add<CircleCollider2D>(dragons[3].gameObject, "radius", 1f);
            Set(dragons[1], "animationType", 2);
            DragonTrap("red_trap", points[5] + new Vector3(0f, -1f, 0f), dragons[0]);
            DragonTrap("green_trap", points[8] + new Vector3(0f, -1f, 0f), dragons[1]);
            DragonTrap("black_trap", points[11] + new Vector3(1f, -0.5f, 0f), dragons[2]);
            DragonTrap("blue_trap", points[11] + new Vector3(-1.5f, 0.5f, 0f), dragons[3]);

            // the herald: when the horn sounds it flies in, roars before the castle and flies off
            GameObject herald = Obj("herald");
            GameObject body = Obj("body", herald);
            body.transform.position = new Vector3(-12f, 10f, 0f);
            Add<Animator>(body, "runtimeAnimatorController", Clips("idle", "fly", "land"));
            GameObject roar = Obj("roar", body, false);
            Add<SpriteRenderer>(roar, "sprite", Art("roar"));
            GameObject start = Marker("herald_start", body.transform.position), land = Marker("herald_land", new Vector3(0f, -1f, 0f)), away = Marker("herald_away", new Vector3(12f, 10f, 0f));
            var arrive = new DragonEvent { from = start, to = land, start_anim = "fly", end_anim = "land", fly_timer = 3f, wait_timer = 2f,
                before_wait_event = new UnityEvent(), end_event = new UnityEvent() };
            WireEvent(arrive.before_wait_event, new Action<bool>(roar.SetActive), true);
            WireEvent(arrive.end_event, new Action<bool>(roar.SetActive), false);
            var leave = new DragonEvent { from = land, to = away, start_anim = "fly", end_anim = "idle", fly_timer = 3f, wait_timer = 0f,
                before_wait_event = new UnityEvent(), end_event = new UnityEvent() };
            FlyingDragon flight = Add<FlyingDragon>(herald, "dragon_body", body, "Events", new List<DragonEvent> { arrive, leave }, "looping", false);
            Uni("horn", "horn_title", points[3] + new Vector3(1f, -1f, 0f), WhenEnds(TimedStage("dragons_come", 5f), new Action(flight.startEvents)));

            CHero hero = Unit<CHero>("hero", E_PEOPLE_TYPE.E_HERO, Art("hero"));
            hero.transform.position = points[0];
            PlayLevel(level);
            foreach (Dragon d in dragons)
            {
                Dragon dragon = d;
                Animator anim = dragon.GetComponentInChildren<Animator>();
                Show(dragon.name, () => anim.GetCurrentAnimatorStateInfo(0).IsName("RunProces") ? "flying"
                    : anim.GetCurrentAnimatorStateInfo(0).IsName("Attack") ? "attacks" : anim.GetCurrentAnimatorStateInfo(0).IsName("Damage") ? "hurt"
                    : anim.GetCurrentAnimatorStateInfo(0).IsName("Fall") ? "down" : "waiting at " + Vector3Text(dragon.transform.position));
            }
            Show("herald", () => roar.activeSelf ? "roars before the castle" : Vector3Text(body.transform.position) == Vector3Text(start.transform.position)
                || Vector3Text(body.transform.position) == Vector3Text(away.transform.position) ? "away" : "flying");
            Show("workers", FrozenWorkers);
        }

        static string Vector3Text(Vector3 v) { return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:0}, {1:0})", v.x, v.y); }

        // ---- Level 8: Anubis's temple ----

        // The castle at the bottom; three fire pillars around the temple yard; in the middle the mirror that stuns
        // Anubis, north of it Anubis himself and behind him his sealed gate with the treasure; east a quarry.
        [Scene("Level_8")]
        static void Level_8()
        {
            var points = new[]
            {
                new Vector3(0f, -6f, 0f), new Vector3(1f, -6f, 0f), new Vector3(-1f, -6f, 0f), new Vector3(2f, -6f, 0f),
                new Vector3(0f, -3f, 0f), new Vector3(-5f, -1f, 0f), new Vector3(5f, -1f, 0f), new Vector3(0f, 0f, 0f),
                new Vector3(0f, 3f, 0f), new Vector3(0f, 6f, 0f), new Vector3(-5f, 3f, 0f), new Vector3(6f, -4f, 0f)
            };
            int[] edges = { 0, 1, 0, 2, 0, 3, 0, 4, 4, 5, 4, 6, 4, 7, 7, 8, 8, 9, 5, 10, 4, 11 };
            Level level = LevelBase(points, edges, points[0], 3, Res(Food, 20, Wood, 20, Gold, 10, Mana, 40),
                new CObective { object_name = "gate", object_stage = -1, need_count = 1, dict_text = "objective_gate" });
            CUniversalObject iceBlock = IceBlockPrefab();
            foreach (int i in new[] { 5, 6, 10 })
                FirePillar("firerain_" + i, points[i] + new Vector3(0f, 0.5f, 0f));
            Uni("quarry", "quarry_title", points[11] + new Vector3(1f, 0f, 0f),
                NewStage("stage1", Res(), Res(Gold, 10), false, 8f, E_PEOPLE_TYPE.E_WORKER), NewStage("stage2", Res(), Res(Gold, 10), false, 8f, E_PEOPLE_TYPE.E_WORKER),
                NewStage("stage3", Res(), Res(Gold, 10), false, 8f, E_PEOPLE_TYPE.E_WORKER));
            CUniversalObject gate = Uni("gate", "gate_title", points[9] + new Vector3(0f, 1f, 0f),
                StillStage("sealed", true), NewStage("treasure", Res(), Res(Gold, 50), true, 2f, E_PEOPLE_TYPE.E_WORKER));

            // Anubis: the object the hero strikes, his timers and lives, the shield, the stun, the casts
            var strikes = new List<Stage>();
            for (int k = 0; k < 12; k++)
                strikes.Add(NewStage("strike", Res(), Res(), false, 1f, E_PEOPLE_TYPE.E_HERO));
            strikes.Add(StillStage("fallen"));
            CUniversalObject anubisUni = Uni("anubis", "anubis_title", points[8] + new Vector3(0f, 1f, 0f), strikes.ToArray());
            GameObject a = anubisUni.gameObject;
            GameObject lives = UI("lives", a);
            for (int k = 0; k < 3; k++)
                Add<Image>(UI("life" + k, lives), "sprite", Art("life"));
            GameObject blast = Obj("blast", a);
            var casts = new[] { Obj("fire_cast", a), Obj("ice_cast", a) };
            foreach (GameObject c in casts)
                Add<ParticleSystem>(c);
            GameObject stunWorker = Obj("stun_worker");
            Add<ParticleSystem>(stunWorker);
            Anubis anubis = Add<Anubis>(a, "iceblock_prefab", iceBlock, "anim", Add<Animator>(Obj("body", a), "runtimeAnimatorController", Clips("idle", "attack")),
                "slider", Add<Slider>(UI("timer", a)), "contus_slider", Add<Slider>(UI("stun_timer", a, false)), "lives_holder", lives,
                "shield", Obj("shield", a, false), "tutorial", Obj("hint", a, false), "contusion", Obj("contusion", a, false),
                "blast_effect", Add<Animator>(blast, "runtimeAnimatorController", Clips("idle", "blast")), "body_effects", casts,
                "effect_sounds", new[] { Clip("fire_cast"), Clip("ice_cast") }, "shield_sound", Clip("shield"), "damage_sound", Clip("damage"),
                "contuse_worker_effect", stunWorker, "hit_object", gate, "fire_cd_timer", 20f, "confuse_cd_timer", 30f);
            foreach (Stage s in anubisUni.config.arr_stage.Where(s => s.StageName == "strike"))
                WhenStarts(s, new Action(anubis.attackMe));

            // the mirror: a worker turns it to the sun for mana and Anubis is stunned; then it cools down
            var turns = new List<Stage>();
            for (int k = 0; k < 4; k++)
            {
                turns.Add(WhenEnds(NewStage("charge", Res(Mana, 5), Res(), false, 2f, E_PEOPLE_TYPE.E_WORKER), new Action(anubis.contuseMe)));
                turns.Add(TimedStage("cooldown", 10f));
            }
            Uni("mirror", "mirror_title", points[7] + new Vector3(1f, 0f, 0f), turns.ToArray());

            CHero hero = Unit<CHero>("hero", E_PEOPLE_TYPE.E_HERO, Art("hero"));
            hero.transform.position = points[0];
            PlayLevel(level);
            Show("anubis", () => lives.GetComponentsInChildren<Image>().Length + " lives" + (anubis.IsContusion ? ", stunned" : "")
                + (!anubis.slider.gameObject.activeSelf && !anubis.IsContusion ? ", casting" : "") + (anubis.shield.activeSelf ? ", shielded" : ""));
            Show("pillars", () => string.Join(", ", CLevelController.Instance.getUniObjects("firerain").Select(f => f.config.getCurrentStage() == null ? "out" : f.config.getCurrentStage().StageName == "active" ? "burning" : "cold")));
            Show("workers", FrozenWorkers);
        }
    }
}
