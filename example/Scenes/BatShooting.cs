/*
 * Builds the bat shooting level by hand: a scaled canvas with a background, three bats, each with
 * its own web, a transparent shooting zone over the whole canvas, the staff, the score, the timer,
 * and the dialog, result and menu panels, all handed to one BatShootingController. The dialog's
 * end calls the controller's firstClick and a press on the zone calls shot, so play starts from
 * the dialog and each click is a shot. The Show lines report the dialog line, the staff's turn,
 * score, time left, finished bats, the result and the menu.
 */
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
        // Bat shooting: bats come down on their webs to steal the bags; the staff at the bottom shoots where the mouse aims.
        // A canvas of 1920x1080 units at a hundredth of a world unit each, so that the camera sees it whole.
        [Scene("BatShootingScene")]
        static void BatShootingScene()
        {
            MainCamera(5.4f);
            GameObject game = UI("BatShooting");
            Add<Canvas>(game);
            // At 0.01 the 1920x1080 canvas is 19.2 by 10.8 world units, and the camera size of 5.4
            // is half of that 10.8 height.
            game.transform.localScale = new Vector3(0.01f, 0.01f, 1f);
            Image background = Add<Image>(Place(UI("background", game), 0, 0, 1920, 1080).gameObject);

            var bats = new List<Bat>();
            // All three bats share this one controller; die and grab are each entered by their own
            // trigger with no source state given, and both lead back to fly.
            var animator = new RuntimeAnimatorController().AddState("fly", 1f, true).AddState("die", 0.5f).AddState("grab", 0.5f)
                .AddTransition(null, "die", -1f, RuntimeAnimatorController.Trigger("die"))
                .AddTransition(null, "grab", -1f, RuntimeAnimatorController.Trigger("grab"))
                .AddTransition("die", "fly", 1f).AddTransition("grab", "fly", 1f);
            for (int i = 0; i < 3; i++)
            {
                // The bats' columns sit at x -500, 0 and 500 for i 0, 1 and 2, each 200 wide and
                // the canvas's full 1080 tall.
                GameObject bat = Place(UI("bat_" + i, game), -500f + 500f * i, 0f, 200f, 1080f).gameObject;
                Image web = Add<Image>(Place(UI("web", bat), 0, 200, 10, 1000).gameObject);
                // The body is placed at start_pos's height of 700, so each bat begins at the top
                // of its column; end_pos is at -250.
                RectTransform start = Place(UI("start_pos", bat), 0, 700), end = Place(UI("end_pos", bat), 0, -250);
                GameObject body = Place(UI("body", bat), 0, 700, 200, 150).gameObject;
                Add<Image>(body, "sprite", Art("bat"));
                Add<Animator>(body, "runtimeAnimatorController", animator);
                // The head is the only collider in the Bat's silver list, and the two wings make
                // up its bronze list.
                Collider2D head = Add<BoxCollider2D>(Place(UI("head", body), 0, 20, 80, 80).gameObject, "size", new Vector2(80, 80));
                Collider2D wingLeft = Add<BoxCollider2D>(Place(UI("wing_left", body), -90, 0, 80, 60).gameObject, "size", new Vector2(80, 60));
                Collider2D wingRight = Add<BoxCollider2D>(Place(UI("wing_right", body), 90, 0, 80, 60).gameObject, "size", new Vector2(80, 60));
                // The carried bag is a child of the body, so it moves with it, while the ground
                // bag at -330 and the shadow at -370 are children of the column and stay put.
                GameObject flyBag = Place(UI("fly_bag", body, false), 0, -90, 70, 70).gameObject;
                Add<Image>(flyBag);
                Collider2D bag = Add<BoxCollider2D>(flyBag, "size", new Vector2(70, 70));
                GameObject groundBag = Place(UI("ground_bag", bat), 0, -330, 70, 70).gameObject;
                Add<Image>(groundBag);
                GameObject shadow = Place(UI("shadow", bat), 0, -370, 100, 20).gameObject;
                Add<Image>(shadow);
                Add<AudioSource>(bat, "clip", Clip("bat_hit", 0.5f), "playOnAwake", false);
                bats.Add(Add<Bat>(bat, "body", body, "ground_bag", groundBag, "fly_bag", flyBag, "shadow", shadow, "start_bat_position", start,
                    "end_bat_position", end, "silver_collider", new List<Collider2D> { head }, "bronze_collider", new List<Collider2D> { wingLeft, wingRight },
                    "bag_collider", bag, "web", web));
            }

            RectTransform zone = Place(UI("shooting_zone", game), 0, 0, 1920, 1080);
            // The image is fully transparent but spans the whole canvas, so the zone's Button can
            // be pressed anywhere over it while nothing shows.
            Add<Image>(zone.gameObject, "color", new Color(1f, 1f, 1f, 0f));
            Button shoot = Add<Button>(zone.gameObject);
            SimpleButton pointer = Hover(zone.gameObject);
            // The bullet is a child of the zone, and tip, 120 above the staff's centre, is handed
            // to the controller as the bullet's start point.
            GameObject bullet = Place(UI("bullet", zone.gameObject, false), 0, 0, 30, 30).gameObject;
            Add<Image>(bullet);
            Add<BoxCollider2D>(bullet, "size", new Vector2(30, 30));
            GameObject staff = Place(UI("staff", game), 0, -480, 40, 240).gameObject;
            Add<Image>(staff);
            Add<Image>(UI("aura", staff, false));
            Add<Image>(UI("stars", staff, false));
            GameObject tip = Place(UI("tip", staff), 0, 120, 10, 10).gameObject;

            GameObject income = UI("income_text", game, false);
            Add<Text>(income);
            Add<Image>(UI("icon", income));
            CIncomeText incomeText = Add<CIncomeText>(income);
            GameObject incomeParent = UI("income_parent", game);

            Text score = LabelText("score_text", game, "0");
            Image timer = Add<Image>(UI("timer", game));
            GameObject fireworks = Obj("fireworks", game, false);
            Add<ParticleSystem>(fireworks);

            GameObject dialog = UI("dialog_panel", game, false);
            Image persLeft = Add<Image>(Place(UI("pers_left", dialog), -700, -200).gameObject);
            Image persRight = Add<Image>(Place(UI("pers_right", dialog), 700, -200).gameObject);
            GameObject bubbleLeft = UI("bubble_left", dialog), bubbleRight = UI("bubble_right", dialog);
            Text sayLeft = LabelText("text", bubbleLeft), sayRight = LabelText("text", bubbleRight);
            Add<Image>(UI("circle_right", dialog));

            GameObject result = UI("result_panel", game, false);
            Add<Image>(result);
            Text title = LabelText("title", result);
            Text total = LabelText("result_score_count", result);

            // controller is null here; the lambdas below capture the variable, not its value, so
            // they call the controller assigned further down once a menu or ok button is pressed.
            BatShootingController controller = null;
            GameObject simple;
            GameObject panel = MenuPanel(game, () => controller.showInGameMenu(false), () => controller.moveToScene("RestartScene"),
                () => controller.showSimplePanel("MapScene"), out simple);
            Press("ok_button", result, () => controller.moveToScene("MapScene"));
            Press("MenuButton", game, () => controller.showInGameMenu(true));

            var people = new List<Sprite> { Art("d_guard"), Art("d_keeper") };
            // The two level settings differ in dialog prefix, time (30 and 45) and background, and
            // share the guard and keeper portraits.
            controller = Add<BatShootingController>(game, "Settings", new List<ShootingSettings>
                {
                    new ShootingSettings { DialogString = "BatShooting1_", LevelTimer = 30, PersSprites = people, Bg = Art("bat_cave") },
                    new ShootingSettings { DialogString = "BatShooting2_", LevelTimer = 45, PersSprites = people, Bg = Art("bat_tower") },
                },
                "BackgroundImage", background, "timer_image", timer, "score_text", score, "bats", bats, "shooting_zone", zone, "staff", staff,
                "bullet", bullet, "start_bullet_pos", tip, "incomeTextPrefrab", incomeText, "incomeParent", incomeParent.transform,
                "result_panel", result, "in_game_menu_panel", panel);
            var dialogEnd = new UnityEvent();
            // This comes after the controller exists because firstClick is bound directly rather
            // than through a lambda, and binding a method of a null instance throws.
            dialogEnd.AddPersistentListener((UnityAction)controller.firstClick);
            Add<CDialog>(game, "dialog_panel", dialog, "pers_left", persLeft, "pers_right", persRight, "bubble_left", bubbleLeft,
                "bubble_right", bubbleRight, "end_events", dialogEnd, "game_play_scene", false);
            Add<AudioSource>(game, "clip", Clip("staff_shot", 0.3f), "playOnAwake", false);
            // These three listeners also bind the controller's methods directly, so they too must
            // follow its creation.
            shoot.onClick.AddPersistentListener((UnityAction)controller.shot);
            pointer.enter_events.AddPersistentListener((UnityAction)controller.mouseEnterZone);
            pointer.exit_events.AddPersistentListener((UnityAction)controller.mouseExitZone);

            // While the dialog is open this gives the left bubble's text if that bubble is active,
            // else the right one's; once it is closed it gives over.
            Show("dialog", () => dialog.activeSelf ? (bubbleLeft.activeSelf ? sayLeft.text : sayRight.text) : "over");
            Show("staff", () => "turned " + staff.transform.eulerAngles.z.ToString("0"));
            Show("score", () => score.text);
            // The fill is rounded up to the next tenth: a fill of 0.73 gives CeilToInt(7.3) = 8,
            // shown as 80%.
            Show("time left", () => Mathf.CeilToInt(timer.fillAmount * 10f) * 10 + "%");
            Show("bats escaped", () => bats.Count(b => b.isComplete()).ToString());
            // Null while the result panel is inactive, otherwise its title and score joined by a
            // comma.
            Show("result", () => result.activeSelf ? title.text + ", " + total.text : null);
            Show("menu", () => panel.activeSelf ? "open" : "closed");
        }
    }
}
