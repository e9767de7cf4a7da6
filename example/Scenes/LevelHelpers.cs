/*
 * Builds the enchanted wood level: the road points and edges go to LevelBase, Uni places each
 * object at an offset from a point, Add attaches the scripts that drive it, and WhenEnds and
 * WireEvent tie stage ends to script methods. Later wiring needs objects made earlier (the mill
 * for the wildfire, the tower for the disarm stage, the grounds and berries for the deer), so each
 * object is created before it is wired. The hero is placed and PlayLevel runs last. The Show lines
 * then report the ent, the cannon's aim, the berries, the scared workers and the two signs.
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
    // The enchanted wood (Level_9): the helpers particular levels use. An ent guards its tree; a wildfire scares the
    // workers walking by and empties the mill beside it; a cannon trap turns its aim along the road to a chest until it
    // is disarmed; a deer feeds on two grounds in turn and leaves berries; a witch's brew wakes the evil flowers; a piece
    // of the amulet lies behind rocks. Exclamations show where the stock pays and where the road is open.
    public static partial class Scenes
    {
        [Scene("Level_9")]
        static void Level_9()
        {
            var points = new[]
            {
                new Vector3(0f, -6f, 0f), new Vector3(1f, -6f, 0f), new Vector3(-1f, -6f, 0f), new Vector3(2f, -6f, 0f),
                new Vector3(0f, -3f, 0f), new Vector3(-5f, -3f, 0f), new Vector3(5f, -3f, 0f), new Vector3(8f, -1f, 0f),
                new Vector3(0f, 1f, 0f), new Vector3(-4f, 3f, 0f), new Vector3(4f, 3f, 0f), new Vector3(-6f, 5f, 0f),
                new Vector3(6f, 5f, 0f), new Vector3(0f, 5f, 0f), new Vector3(0f, 9f, 0f), new Vector3(0f, 7f, 0f),
                new Vector3(2f, -1f, 0f), new Vector3(-7f, -6f, 0f), new Vector3(-10f, -6f, 0f), new Vector3(-3.5f, 6.5f, 0f)
            };
            // Read two at a time as indices into points, the road north runs 4, 8, 13, 15, 14, so
            // the rocks at point 15 stand between the crossroads at 13 and the amulet piece at 14;
            // the chest road runs 4, 5, 17, 18.
            int[] edges = { 0, 1, 0, 2, 0, 3, 0, 4, 4, 5, 4, 6, 6, 7, 4, 8, 8, 9, 8, 10, 9, 11, 10, 12, 8, 13, 13, 15, 15, 14, 4, 16, 5, 17, 17, 18, 13, 19 };
            // The objective's object_name is the same "anh_part" that the amulet piece is created
            // with further down.
            Level level = LevelBase(points, edges, points[0], 3, Res(Food, 20, Wood, 30, Gold, 10, Mana, 20),
                new CObective { object_name = "anh_part", object_stage = -1, need_count = 1, dict_text = "objective_anh_part" });
            Set(level.config, "food_upgrade_count", 1);
            EnemyController(new Dictionary<string, Vector3[]>());

            // the ent and the two trees: the one it guards and one beyond its reach
            CUniversalObject guarded = Uni("tree", "tree_title", points[5] + new Vector3(-1f, 0f, 0f),
                NewStage("stage1", Res(), Res(Wood, 10), false, 3f, E_PEOPLE_TYPE.E_WORKER), TimedStage("inactive", 60f));
            // Both trees share the "tree" kind and title, so these names are all that sets the
            // guarded one apart from the free one.
            guarded.name = "guarded_tree";
            Uni("tree", "tree_title", points[16] + new Vector3(0f, 1f, 0f),
                NewStage("stage1", Res(), Res(Wood, 10), false, 3f, E_PEOPLE_TYPE.E_WORKER), TimedStage("inactive", 60f)).name = "free_tree";
            // Measured from the ent at (-7.5, -2), the guarded tree at (-6, -3) is about 1.8 away,
            // inside the radar radius of 3, while the free tree at (2, 0) is about 9.7 away.
            CUniversalObject ent = Uni("ent", "ent_title", points[5] + new Vector3(-2.5f, 1f, 0f), StillStage("angry"));
            // Clips makes "active" a state entered by its own trigger; the ent's Show line tests
            // this same state name, so a rename here must be made there too.
            Add<Animator>(ent.transform.Find("main_image").gameObject, "runtimeAnimatorController", Clips("stop", "active"));
            Add<EntAgressive>(ent.gameObject, "radar", Add<CircleCollider2D>(Obj("radar", ent.gameObject), "radius", 3f),
                "radar_image", Add<SpriteRenderer>(Obj("radar_image", ent.gameObject), "enabled", false), "ent_sound", Clip("ent"));

            // the wildfire on the east road, burning out on its own timer, and the mill behind it
            YankeeBuilding mill = Workshop("mill", points[7] + new Vector3(1.5f, 0f, 0f), Food);
            CUniversalObject wildfire = Uni("wildfire", "wildfire_title", points[6] + new Vector3(0f, 1f, 0f),
                TimedStage("active", 1000f));
            Add<Slider>(UI("fire_timing", wildfire.gameObject));
            // Measured from the fire at (5, -2), road point 6 at (5, -3) is 1 away, inside the
            // radius of 2, and point 7 at (8, -1) is about 3.2 away, outside it.
            var flames = Add<FireAgressive>(wildfire.gameObject, "radar", Add<CircleCollider2D>(Obj("radar", wildfire.gameObject), "radius", 2f),
                "max_time", 30f, "interaction_pause", 1f, "attack_interaction", new UnityEvent());
            // WireEvent stores the mill as the listener's static argument, so every
            // attack_interaction call runs BlockingYankeeBuilding(mill); this must come after the
            // Add above, which is where this event instance is set.
            WireEvent(flames.attack_interaction, new Action<YankeeBuilding>(flames.BlockingYankeeBuilding), mill);

            // the cannon trap on the south-west road to the chest: it turns between three spots of the road; two workers
            // disarm it for wood, step by step
            Stage disarm = NewStage("disarm", Res(), Res(), false, 0f, E_PEOPLE_TYPE.E_WORKER, E_PEOPLE_TYPE.E_WORKER);
            disarm.isPapallelWorks = true;
            CUniversalObject cannon = Uni("cannon", "cannon_title", points[17] + new Vector3(0f, -2f, 0f), disarm);
            Uni("chest", "chest_title", points[18] + new Vector3(-0.5f, 0.5f, 0f), NewStage("stage1", Res(), Res(Gold, 20), true, 1f, E_PEOPLE_TYPE.E_WORKER));
            GameObject c = cannon.gameObject;
            var aims = new List<CannonPos>();
            // Spot 0 lies between points 5 and 17, spot 1 between 17 and 18, and spot 2 just past
            // 18, beside the chest.
            foreach (Vector3 aim in new[] { new Vector3(-6f, -4.5f, 0f), new Vector3(-8.5f, -6f, 0f), new Vector3(-10.5f, -7.5f, 0f) })
            {
                GameObject radar = Obj("radar", c);
                radar.transform.position = aim;
                // Only spot 0's zone starts shown, matching the tower's first radar below.
                GameObject zone = Obj("zone_image", radar, aims.Count == 0);
                Add<SpriteRenderer>(zone, "sprite", Art("cannon_zone"));
                // aims.Count is read before Add, so the head sprites run cannon_head_0 to
                // cannon_head_2 in step with the spot index.
                aims.Add(new CannonPos { head_image = Art("cannon_head_" + aims.Count), radar = Add<CircleCollider2D>(radar, "radius", 1.2f), zone_image = zone });
            }
            GameObject bullet = Obj("bullet", c);
            Add<SpriteRenderer>(bullet, "enabled", false);
            // The tower starts on spot 0's collider; the cannon's Show line names the spot by
            // finding which aim holds the tower's current radar, and FindIndex gives -1 if none
            // does.
            Tower tower = Add<Tower>(c, "bullet", bullet, "radar", aims[0].radar, "radar_image", Add<SpriteRenderer>(Obj("radar_image", c)),
                "damage", new List<float>(), "anti_enemy", false, "confuse_time", 3f, "fire_cooldown", 2f, "shot_sound", Clip("shot"),
                "start_fire_interaction", new UnityEvent(), "end_fire_interaction", new UnityEvent());
            Add<NeedStepByStep>(c, "resource", Wood, "price", 10f, "icons", new List<SpriteRenderer>(), "to_do_when_stop", new UnityEvent());
            CannonRotate rotate = Add<CannonRotate>(c, "head", Add<SpriteRenderer>(Obj("head", c), "sprite", Art("cannon_head_0")), "positions", aims);
            // When disarm ends, tower.enable is called with its stored false; the Show line prints
            // "disarmed" whenever isEnabled is false.
            WhenEnds(disarm, new Action<bool>(tower.enable), false);

            // the deer: once the west ground is restored for wood, it feeds there (wait_stage, craft_stage), leaves berries
            // and runs east; three berries picked bring it to the east ground, and so on in turn.
            var west = new List<Stage> { NewStage("restore", Res(Wood, 5), Res(), false, 2f, E_PEOPLE_TYPE.E_WORKER) };
            var east = new List<Stage> { StillStage("idle"), StillStage("end_stage") };
            // Each pass appends a wait, craft, idle, end round to both grounds, so west ends with
            // nine stages (restore, then craft at 2 and 6) and east with ten (idle and end_stage,
            // then craft at 3 and 7).
            for (int k = 0; k < 2; k++)
            {
                // The round's array is built inside the loop, so each ground gets its own Stage
                // objects; one shared array would put the same stages in both lists, and the
                // craft_stage wiring below would add GoToNextBase twice to each.
                foreach (List<Stage> ground in new[] { west, east })
                    ground.AddRange(new[] { TimedStage("wait_stage", 5f), TimedStage("craft_stage", 1f), StillStage("idle"), StillStage("end_stage") });
            }
            CUniversalObject westGround = Uni("deer_ground", "deer_ground_title", points[9] + new Vector3(-1f, 0f, 0f), west.ToArray());
            westGround.name = "west_ground";
            CUniversalObject eastGround = Uni("deer_ground", "deer_ground_title", points[10] + new Vector3(1f, 0f, 0f), east.ToArray());
            eastGround.name = "east_ground";
            var berries = new List<CUniversalObject>[] { new List<CUniversalObject>(), new List<CUniversalObject>() };
            for (int side = 0; side < 2; side++)
                for (int k = 0; k < 3; k++)
                {
                    // points[11 + side] picks the west (11) or east (12) patch, and k - 1 spreads
                    // three berries one unit apart, e.g. west at x -7, -6, -5 with y 6.
                    CUniversalObject berry = Uni("berry", "berry_title", points[11 + side] + new Vector3(k - 1f, 1f, 0f),
                        NewStage("default_stage", Res(), Res(Food, 5), true, 1f, E_PEOPLE_TYPE.E_WORKER));
                    berry.name = (side == 0 ? "west_berry_" : "east_berry_") + k;
                    berries[side].Add(berry);
                }
            GameObject deerGo = Obj("deer");
            // CdTimer and CraftTimer repeat the 5 and 1 seconds of the grounds' wait_stage and
            // craft_stage.
            Deer deer = Add<Deer>(deerGo, "Base1", westGround, "Base2", eastGround, "Point1Resources", berries[0], "Point2Resources", berries[1], "CdTimer", 5f, "CraftTimer", 1f);
            foreach (CUniversalObject ground in new[] { westGround, eastGround })
            {
                Add<Canvas>(UI("canvas", ground.gameObject), "enabled", false);
                // Four stages get GoToNextBase in all: west indices 2 and 6 and east indices 3 and
                // 7.
                foreach (Stage s in ground.config.arr_stage.Where(s => s.StageName == "craft_stage"))
                    WhenEnds(s, new Action(deer.GoToNextBase));
            }
            foreach (CUniversalObject berry in berries[0].Concat(berries[1]))
                WhenEnds(berry.config.arr_stage[0], new Action(deer.CollectSingleResource));
            GameObject restoreSign = Obj("exclamation", westGround.gameObject, false);
            Add<SpriteRenderer>(restoreSign, "sprite", Art("exclamation"));
            Warns(westGround.gameObject, restoreSign, true);

            // the witch's hut: each brew wakes the flowers that were cut
            var flowers = new List<CUniversalObject>();
            foreach (float x in new[] { -1.5f, 1.5f })
                flowers.Add(Uni("evil_flower", "evil_flower_title", points[13] + new Vector3(x, 0.5f, 0f),
                    NewStage("bloom", Res(), Res(Mana, 5), true, 2f, E_PEOPLE_TYPE.E_WORKER), TimedStage("cut", 120f),
                    NewStage("bloom", Res(), Res(Mana, 5), true, 2f, E_PEOPLE_TYPE.E_WORKER), TimedStage("cut", 120f)));
            GameObject hut = Obj("witch_hut");
            EvilFlowersReanimator brew = Add<EvilFlowersReanimator>(hut);
            // WhenEnds returns the stage it wired, so the three 30-second brews are built inline,
            // each one's end calling Reanimate on the same EvilFlowersReanimator.
            Uni("cauldron", "cauldron_title", points[19] + new Vector3(0.5f, 0.5f, 0f),
                WhenEnds(TimedStage("brew", 30f), new Action(brew.Reanimate)), WhenEnds(TimedStage("brew", 30f), new Action(brew.Reanimate)),
                WhenEnds(TimedStage("brew", 30f), new Action(brew.Reanimate)));

            // the rocks on the north road and the piece of the amulet behind them
            Stage rocks = NewStage("stage1", Res(Food, 5), Res(), true, 2f, E_PEOPLE_TYPE.E_WORKER);
            rocks.danger = true;
            Uni("rocks", "rocks_title", points[15] + new Vector3(0.5f, 0f, 0f), rocks);
            CUniversalObject part = Uni("anh_part", "anh_part_title", points[14] + new Vector3(0.5f, 0.5f, 0f),
                NewStage("pick", Res(), Res(), true, 1f, E_PEOPLE_TYPE.E_WORKER));
            WhenEnds(part.config.arr_stage[0], new Action(Add<AnhPart>(part.gameObject).addPart));
            GameObject roadSign = Obj("road_open", part.gameObject, false);
            Add<SpriteRenderer>(roadSign, "sprite", Art("road_open"));
            // Unlike the west ground's sign, resource monitoring is off here; path_monitoring is
            // set instead on the Exclamation that Warns returns.
            Set(Warns(part.gameObject, roadSign, false), "path_monitoring", true);

            CHero hero = Unit<CHero>("hero", E_PEOPLE_TYPE.E_HERO, Art("hero"));
            hero.transform.position = points[0];
            PlayLevel(level);
            Show("ent", () => ent.transform.Find("main_image").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("active") ? "angry" : "still");
            Show("cannon", () => tower.isEnabled() ? "aims at spot " + aims.FindIndex(a => a.radar == tower.radar) : "disarmed");
            Show("berries", () => string.Join(", ", berries.SelectMany(b => b).Where(b => b.GetComponent<Collider2D>().enabled && b.config.current_stage == 1).Select(b => b.name)));
            Show("scared workers", () => CUnitController.Instance.getWorkers().Count(w => w.isWorkerScary()));
            // The texts are joined as they stand: with both signs up it reads "the west ground can
            // be restored the road north is open", and with neither it is an empty string.
            Show("signs", () => (restoreSign.activeSelf ? "the west ground can be restored" : "") + (roadSign.activeSelf ? " the road north is open" : ""));
        }
    }
}
