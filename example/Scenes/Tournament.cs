/*
 * Builds the jousting scene in code and wires it to its controller. It makes two background sides
 * of three layers each and two riders whose horse and knight each get an Animator. It adds a
 * canvas with the start, counter, hint, end, final, targeting, menu and intro dialog panels, then
 * hands the settings, sprites, clips and scene objects to TournamentControoller and CDialog. The
 * animators dictionary, filled while the riders are built, is read both when the controller is
 * filled and by the per-frame watcher. The watcher at the end prints to the console each change
 * the player would see: new texts, the targeting panel opening and closing, the knights' hit
 * animations and the menu.
 */
using System;
using System.Collections.Generic;
using game;
using tournament;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Mode = UnityEngine.RuntimeAnimatorController.Mode;

namespace Example
{
    public static partial class Scenes
    {
        // The jousting scene. The map's mini-game buttons Level_101..Level_104 (the four tournaments whose wins give
        // award26_) name no other scene, so the map loads the scene of the button's name; the controller picks its
        // intro dialog by Current_level_number % 100.
        [Scene("Level_101", "Level_102", "Level_103", "Level_104")]
        static void Tournament()
        {
            // The root carries both the controller and the dialog, and the watcher at the end
            // stops once this object is gone.
            GameObject root = Obj("Tournament");
            TournamentControoller controller = root.AddComponent<TournamentControoller>();
            CDialog dialog = root.AddComponent<CDialog>();

            // background layers, scrolled by texture offset on each side of the lists
            var layerSpeeds = new float[] { 1f, 0.6f, 0.3f };
            // One holder per side, each with ground, stands and sky in that order, the same order
            // as layerSpeeds; each layer gets its own new unlit material named after it, so no two
            // renderers share a material.
            foreach (string side in new[] { "left", "right" })
            {
                GameObject holder = Obj(side, root);
                foreach (string layer in new[] { "ground", "stands", "sky" })
                    Add<Renderer>(Obj(layer, holder), "sharedMaterial", new Material(Shader.Find("Unlit/Texture")) { name = layer });
            }

            // riders: the knight and the horse are siblings under the rider, as the fall moves one without the other
            var horseStates = new RuntimeAnimatorController().AddState("stop", 1f, true).AddState("run", 0.6f, true)
                .AddTransition("stop", "run", -1f, RuntimeAnimatorController.When("speed", Mode.Greater, 0f));
            // Both knights use this one controller, just as both horses share horseStates; only
            // stop to run has a transition here (speed above 0), and fall, shild and spear have
            // none.
            var knightStates = new RuntimeAnimatorController().AddState("stop", 1f, true).AddState("run", 0.6f, true)
                .AddState("fall", 1f).AddState("shild", 0.8f).AddState("spear", 0.8f)
                .AddTransition("stop", "run", -1f, RuntimeAnimatorController.When("speed", Mode.Greater, 0f));
            // Keys are the part name plus the side, e.g. horseLeft or knightRight; the same keys
            // are read when the controller is filled and by the watcher.
            var animators = new Dictionary<string, Animator>();
            foreach (string side in new[] { "Left", "Right" })
            {
                // The horse and the knight are built as siblings under the rider, each with its
                // sprite parts as children.
                GameObject rider = Obj("Rider" + side, root);
                GameObject horse = Obj("Horse" + side, rider);
                foreach (string part in new[] { "horse", "head", "hoof_front", "hoof_back", "tail" })
                    Add<SpriteRenderer>(Obj(part, horse));
                GameObject knight = Obj("Knight" + side, rider);
                foreach (string part in new[] { "body", "head", "shield", "spear" })
                    Add<SpriteRenderer>(Obj(part, knight));
                animators["horse" + side] = Add<Animator>(horse, "runtimeAnimatorController", horseStates);
                animators["knight" + side] = Add<Animator>(knight, "runtimeAnimatorController", knightStates);
            }

            GameObject canvas = UI("Canvas", root);
            Add<Canvas>(canvas);
            UI("Center", canvas, false);
            GameObject start = UI("Start", canvas, false);
            // Label returns the Head object, so Body's Text sits under Head inside Start.
            Add<Text>(UI("Body", Label("Head", start)));
            Label("Text", UI("Counter", canvas, false));
            GameObject hint = UI("Hint", canvas, false);
            Label("Text", hint);
            GameObject mouse = UI("Mouse", hint);
            Add<Image>(UI("Left", mouse));
            Add<Image>(UI("Right", mouse));
            GameObject end = UI("End", canvas, false);
            Label("Head", end);
            Label("Body", end);
            GameObject final = UI("Final", canvas, false);
            foreach (string n in new[] { "Winer", "WinCount", "LosersHead", "Losers", "TotalPoints" })
                Label(n, final);
            GameObject powermeter = UI("powermeter", canvas);
            Add<Image>(powermeter);
            GameObject bubble = UI("Bubble", canvas);
            Label("Text", bubble);

            // the targeting panel: a click on the opponent's head, shield or body, or beside them
            GameObject hitPanel = UI("HitPanel", canvas, false);
            Add<Image>(hitPanel);
            // Each target pairs the button built for it with the HitMenuState it stands for, in
            // the order head, shield, head behind shield, body.
            var targets = new List<HitPanelControl.HitTarget>();
            foreach (var t in new[] { Tuple.Create("head", HitMenuState.HIT_HEAD), Tuple.Create("shield", HitMenuState.HIT_SHILD),
                Tuple.Create("head_behind_shield", HitMenuState.HIT_HEAD_THROUGH_SHILD), Tuple.Create("body", HitMenuState.HIT_BODY) })
            {
                GameObject target = UI("hit_" + t.Item1, hitPanel);
                Add<Image>(target);
                targets.Add(new HitPanelControl.HitTarget { Target = Add<Button>(target), Hit = t.Item2 });
            }
            HitPanelControl hitControl = Add<HitPanelControl>(hitPanel, "Targets", targets);
            // The panel itself also gets a button, so a click on the panel outside the four target
            // buttons calls SetLastHit.
            Add<Button>(hitPanel).onClick.AddPersistentListener(new UnityAction(hitControl.SetLastHit));

            // the in-game menu; its buttons call the controller's handlers with the scene names the scene file gives them
            GameObject menu = UI("in_game_menu_panel", canvas, false);
            Add<Image>(menu);
            GameObject simple = UI("simple_panel", menu, false);
            Label("title", simple);
            Add<Button>(UI("yes_button", simple));
            // The no button only hides simple_panel; the yes button gets no listener here.
            Add<Button>(UI("no_button", simple)).onClick.AddListener(() => simple.SetActive(false));
            // InGameMenu gets root as its parent and simple_panel as its only child panel.
            InGameMenu inGameMenu = Add<InGameMenu>(menu, "parent", root, "child_panels", new List<GameObject> { simple });
            Add<Button>(UI("continue_button", menu)).onClick.AddPersistentListener(new UnityAction(inGameMenu.closePanel));
            // Restart goes straight to moveToScene, while exit goes through showSimplePanel with
            // MapScene.
            Add<Button>(UI("restart_button", menu)).onClick.AddListener(() => controller.moveToScene("RestartScene"));
            Add<Button>(UI("exit_button", menu)).onClick.AddListener(() => controller.showSimplePanel("MapScene"));

            // the intro dialog
            GameObject dialogPanel = UI("dialog_panel", canvas, false);
            Image persLeft = Add<Image>(UI("pers_left", dialogPanel));
            Image persRight = Add<Image>(UI("pers_right", dialogPanel));
            UI("circle_left", dialogPanel);
            UI("circle_right", dialogPanel);
            GameObject bubbleLeft = UI("bubble_left", dialogPanel);
            Label("Text", bubbleLeft);
            GameObject bubbleRight = UI("bubble_right", dialogPanel);
            Label("Text", bubbleRight);
            // The dialog is pointed at the portraits and bubbles just built; end_events is a fresh
            // event, so the listener added next is its only one.
            Set(dialog, "dialog_panel", dialogPanel);
            Set(dialog, "pers_left", persLeft);
            Set(dialog, "pers_right", persRight);
            Set(dialog, "bubble_left", bubbleLeft);
            Set(dialog, "bubble_right", bubbleRight);
            Set(dialog, "game_play_scene", false);
            Set(dialog, "end_events", new UnityEvent());
            // When the dialog ends, the controller's closeDialog runs.
            dialog.end_events.AddPersistentListener(new UnityAction(controller.closeDialog));

            // One entry per tournament: the entry for i carries the prefix Tournament{i}_, e.g. i
            // = 3 gives Tournament3_; all four use the d_herald and d_john sprites.
            var settings = new List<TournamentSettings>();
            for (int i = 1; i <= 4; i++)
                settings.Add(new TournamentSettings { DialogString = "Tournament" + i + "_", PersSprites = new List<Sprite> { Art("d_herald"), Art("d_john") } });

            // The clips array follows clipNames position by position; the horses clip is given 4f
            // and every other one 1.5f.
            var clips = new AudioClip[8];
            string[] clipNames = { "horses", "click_on_target", "fallen_from_horse", "hit_on_shield", "lose", "spear_to_armor_hit", "start_battle", "victory" };
            for (int i = 0; i < clips.Length; i++)
                clips[i] = Clip(clipNames[i], i == 0 ? 4f : 1.5f);

            Set(controller, "Settings", settings);
            Set(controller, "StartDistance", 3f);
            Set(controller, "powermeter", powermeter.transform);
            Set(controller, "knightLeft", animators["knightLeft"]);
            Set(controller, "knightRight", animators["knightRight"]);
            Set(controller, "horseLeft", animators["horseLeft"]);
            Set(controller, "horseRight", animators["horseRight"]);
            Set(controller, "HitPanel", hitControl);
            Set(controller, "Bubble", Add<Animation>(bubble));
            Set(controller, "GGName", "TournamentHero");
            // Each Arts call loads numbered sprites starting at 1, e.g. horse_head1 to
            // horse_head4; the spears come in three.
            Set(controller, "HorseHeads", Arts("horse_head", 4));
            Set(controller, "HorseLeg", Arts("horse_leg", 4));
            Set(controller, "HorseReins", Arts("horse_reins", 4));
            Set(controller, "HorseTail", Arts("horse_tail", 4));
            Set(controller, "Blanket", Arts("blanket", 4));
            Set(controller, "KnightHeads", Arts("knight_head", 4));
            Set(controller, "KnightShild", Arts("knight_shield", 4));
            Set(controller, "KnightSpears", Arts("knight_spear", 3));
            Set(controller, "AudioClips", clips);
            Set(controller, "in_game_menu_panel", menu);
            Set(controller, "multiplierLayerSpeed", layerSpeeds);

            // what the player sees: each text as it shows, the targeting panel, the knights' hit animations, the menu
            Text[] texts = root.GetComponentsInChildren<Text>(true);
            var shown = new Dictionary<Text, string>();
            var states = new Dictionary<string, string>();
            bool panel = false, paused = false;
            OnFrame(() =>
            {
                // Once root is destroyed the watcher does nothing more.
                if (!root)
                    return;
                foreach (Text t in texts)
                {
                    // An inactive text counts as empty, so hiding a text and showing the same text
                    // again prints it again.
                    string now = t.gameObject.activeInHierarchy ? t.text : "";
                    string before;
                    shown.TryGetValue(t, out before);
                    // Only changes to a non-empty text print; a text A\r\nB prints as A | B, and
                    // trailing separators are trimmed.
                    if (now != (before ?? "") && now != "")
                        Console.WriteLine("  " + t.transform.parent.name + "/" + t.name + ": " + now.Replace("\r\n", " | ").TrimEnd(' ', '|'));
                    shown[t] = now;
                }
                if (hitPanel.activeSelf != panel)
                    Console.WriteLine((panel = hitPanel.activeSelf) ? "  hit panel: hit_head, hit_shield, hit_head_behind_shield, hit_body" : "  hit panel closed");
                foreach (string k in new[] { "knightLeft", "knightRight" })
                {
                    AnimatorStateInfo info = animators[k].GetCurrentAnimatorStateInfo(0);
                    // Array.Find uses IsName as its test and gives the first of fall, shild or
                    // spear that the base layer is in, or null for any other state; storing null
                    // lets a repeat of the same animation print again.
                    string now = Array.Find(new[] { "fall", "shild", "spear" }, info.IsName), before;
                    states.TryGetValue(k, out before);
                    if (now != null && now != before)
                        Console.WriteLine("  " + k + " animation: " + now);
                    states[k] = now;
                }
                if (menu.activeSelf != paused)
                    Console.WriteLine((paused = menu.activeSelf) ? "  menu open, time scale " + Time.timeScale : "  menu closed");
            });
        }

        /// <summary>
        /// Label makes a child through UI, adds a Text to it and returns the child so more can be
        /// hung under it.
        /// </summary>
        static GameObject Label(string name, GameObject parent)
        {
            GameObject go = UI(name, parent);
            Add<Text>(go);
            return go;
        }

        /// <summary>
        /// Arts gives name1 to name{count}; a count of 0 gives an empty array.
        /// </summary>
        static Sprite[] Arts(string name, int count)
        {
            var sprites = new Sprite[count];
            for (int i = 0; i < count; i++)
                sprites[i] = Art(name + (i + 1));
            return sprites;
        }
    }
}
