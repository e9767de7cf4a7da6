/*
 * Builds the dragon race scene: a HUD with score, countdown timer and star score, a dragon whose
 * car moves between a Left and a Right point, three lane starts, a removal box, and five item
 * prefabs whose Effect events call the Border method matching their kind. Positions are laid out
 * from RaceAlong, its perpendicular RaceAcross and RaceCentre. CarGameController gets the lanes,
 * prefabs, score text, dragon and panels, RaceTutorial gets the two tutorial images, and the Show
 * lines report scarabs, time, lane, shield, result and menu.
 */
using System.Collections.Generic;
using CarGame;
using game;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Example
{
    public static partial class Scenes
    {
        /// <summary>The way the race's items come (Border's direction, down and to the left) and across it, Left to Right.</summary>
        public static readonly Vector2 RaceAlong = new Vector2(19.51863f, 10.59405f).normalized;
        /// <summary>
        /// RaceAcross is RaceAlong turned a quarter turn anticlockwise, (-y, x), so it is
        /// perpendicular to it and stays unit length.
        /// </summary>
        public static readonly Vector2 RaceAcross = new Vector2(-RaceAlong.y, RaceAlong.x);
        public static readonly Vector2 RaceCentre = new Vector2(-3f, -1.5f);
        /// <summary>
        /// Left and Right are each RaceLaneGap, 2.2, from RaceCentre along RaceAcross, so they lie
        /// 4.4 apart with the middle lane on RaceCentre.
        /// </summary>
        public const float RaceLaneGap = 2.2f;

        // The dragon race: items come down three lanes, the dragon flies from lane to lane where the mouse is held.
        // Its name ends with the number the result is saved under, less 100 (level105_...).
        [Scene("AncientEgypt_1_5")]
        static void RaceScene()
        {
            MainCamera(5.4f);
            GameObject game = Obj("CarGame");

            // the score first: the controller takes the first text under it
            GameObject hud = UI("hud", game);
            Add<Canvas>(hud);
            Text score = LabelText("score_text", hud, "0");
            GameObject timerObject = UI("timer", hud);
            Text timerText = LabelText("timer_text", timerObject);
            Image timerFill = Add<Image>(UI("timer_fill", timerObject));
            Image freeze = Add<Image>(UI("pause_image", timerObject));
            // The pause image starts disabled; the time line below reads its enabled flag to mark
            // the timer frozen.
            freeze.enabled = false;
            Add<CountDownTimer>(timerObject, "text", timerText, "image", timerFill, "pause_image", freeze);
            GameObject stars = UI("star_score", hud);
            Add<Image>(UI("silver_star", stars), "fillAmount", 0f);
            Add<Image>(UI("gold_star", stars), "fillAmount", 0f);
            LabelText("count", stars);
            StarScore starScore = Add<StarScore>(stars, "NeedToGold", 20);

            GameObject borders = Obj("Borders", game);
            GameObject fireworks = Obj("fireworks", game, false);
            Add<ParticleSystem>(fireworks);

            // the dragon: its lanes run from Left to Right, the car carries the dragon, its collider and its shield
            GameObject dragonRoot = Obj("dragon", game);
            // The target and the car both start on Left.
            Vector2 left = RaceCentre + RaceAcross * RaceLaneGap, right = RaceCentre - RaceAcross * RaceLaneGap;
            Obj("Left", dragonRoot).transform.position = left;
            Obj("Right", dragonRoot).transform.position = right;
            Obj("target", dragonRoot).transform.position = left;
            GameObject car = Obj("car", dragonRoot);
            car.transform.position = left;
            // The collider sits on the car, which also carries the dragon's body and shield, so
            // all three move together.
            Add<CircleCollider2D>(car, "radius", 0.6f);
            ParticleSystem dust = Add<ParticleSystem>(car);
            GameObject dragonBody = Obj("dragon_body", car);
            Add<SpriteRenderer>(dragonBody, "sprite", Art("dragon"));
            Add<Animator>(dragonBody, "runtimeAnimatorController", new RuntimeAnimatorController().AddState("idle").AddState("flying", 0.8f, true));
            GameObject shield = Obj("shield", car, false);
            Add<SpriteRenderer>(shield, "sprite", Art("shield"));
            CarController dragon = Add<CarController>(dragonRoot, "CarTransform", car.transform, "Speed", 6f, "dragon", dragonBody,
                "shield_obj", shield, "damage_dust", dust);

            // where the lanes start, and the box behind the dragon where items are taken away
            var starts = new List<Transform>();
            for (int i = 0; i < 3; i++)
            {
                GameObject start = Obj("lane_start_" + i, game);
                // Lerp from right to left by i/2 puts lane 0 on Right, lane 1 on RaceCentre and
                // lane 2 on Left, each then shifted 12 units along RaceAlong, while the remove
                // zone below lies 4.5 units the other way from RaceCentre.
                start.transform.position = Vector2.Lerp(right, left, i / 2f) + RaceAlong * 12f;
                starts.Add(start.transform);
            }
            GameObject remove = Obj("remove_zone", game);
            remove.transform.position = RaceCentre - RaceAlong * 4.5f;
            BoxCollider2D removeCollider = Add<BoxCollider2D>(remove, "size", new Vector2(3.5f, 6f));

            // the items, as prefabs: 1 scarab, 2 stone, 3 hourglass, 4 shield, 5 ankh
            GameObject prefabs = Obj("item_prefabs", null, false);
            AudioClip hitClip = Clip("stone_hit", 0.5f);
            var items = new List<Border>();
            string[] names = { "scarab", "stone", "hourglass", "shield_item", "ankh" };
            for (int i = 0; i < names.Length; i++)
            {
                GameObject item = Obj(names[i], prefabs, false);
                Add<SpriteRenderer>(item, "sprite", Art(names[i]));
                var effect = new UnityEvent();
                // Only the stone, index 1, is marked negative; every item has speed 4.
                Border border = Add<Border>(item, "speed", 4f, "isNegative", i == 1, "Effect", effect);
                // The methods are listed in the order of names, so effects[i] picks each item's
                // action: scarab AddScore, stone SubScore, hourglass FreezeTimer, shield
                // ActivateShield, ankh DestroyBorders.
                UnityAction[] effects = { border.AddScore, border.SubScore, border.FreezeTimer, border.ActivateShield, border.DestroyBorders };
                effect.AddPersistentListener(effects[i]);
                if (i == 0)
                    effect.AddPersistentListener((UnityAction<int>)starScore.ChangeScore, 1);
                if (i == 1)
                {
                    // The stone alone gets the hit clip, through an AnimationHelper and an
                    // AudioSource that does not play on awake.
                    Add<AnimationHelper>(item, "AudioClips", new[] { hitClip });
                    Add<AudioSource>(item, "playOnAwake", false);
                }
                items.Add(border);
            }

            GameObject canvas = UI("Canvas", game);
            Add<Canvas>(canvas);
            GameObject tutorialSteer = Add<Image>(UI("tutorial_steer", canvas, false)).gameObject;
            GameObject tutorialItems = Add<Image>(UI("tutorial_items", canvas, false)).gameObject;
            GameObject result = UI("level_result_panel", canvas, false);
            Add<Image>(result);
            Text bugs = LabelText("bugs_text", result);
            Text total = LabelText("total_text", result);

            // controller is null until assigned below; the menu and ok lambdas capture the
            // variable, so they see the controller by the time a button is pressed.
            CarGameController controller = null;
            GameObject simple;
            GameObject panel = MenuPanel(canvas, () => controller.showInGameMenu(false), () => controller.moveToScene("RestartScene"),
                () => controller.showSimplePanel("MapScene"), out simple);
            Press("ok_button", result, () => controller.moveToScene("MapScene"));
            Press("menu_button", canvas, () => controller.showInGameMenu(true));

            // The lane starts go in the order right, middle, left as built above, and items holds
            // the five prefabs in the order of names.
            controller = Add<CarGameController>(game, "Pattern", new List<int> { 1, 12, 21, 3, 11, 122, 4, 22, 1, 212, 5, 21, 13, 2, 11 },
                "PatternRoadLength", 1.5f, "level_time", 30f, "StartBordersPositions", starts, "BordersPrefab", items, "scoreText", score,
                "dragon", dragon, "level_result_panel", result, "in_game_menu_panel", panel, "removeCollider", removeCollider);
            // The first tutorial image is tied to step 0 and the second to step 4, each with its
            // own pause and display times.
            Add<RaceTutorial>(game, "tutorials", new List<RaceTutorialEntry>
            {
                new RaceTutorialEntry { start_step = 0, image = tutorialSteer, level_pause_time = 2f, show_after_pause_time = 2f },
                new RaceTutorialEntry { start_step = 4, image = tutorialItems, level_pause_time = 1f, show_after_pause_time = 2f },
            });

            Show("scarabs", () => score.text);
            // The time is reported only when its text ends in 0, such as 20 but not 19, or while
            // the pause image is on, when " (frozen)" is added.
            Show("time", () => timerText.text.EndsWith("0") || freeze.enabled ? timerText.text + (freeze.enabled ? " (frozen)" : "") : null);
            // t projects the car onto the Right-to-Left segment: 0 at Right, 1 at Left, and 0.5 at
            // RaceCentre, giving middle; points in between, as the car flies across, give null.
            Show("lane", () => { float t = Vector2.Dot((Vector2)car.transform.position - right, left - right) / (left - right).sqrMagnitude; return t < 0.01f ? "right" : t > 0.99f ? "left" : t > 0.49f && t < 0.51f ? "middle" : null; });
            Show("shield", () => shield.activeSelf ? "on" : "off");
            Show("result", () => result.activeSelf ? bugs.text + ", " + total.text : null);
            Show("menu", () => panel.activeSelf ? "open" : "closed");
        }
    }
}
