using System;
using System.Collections.Generic;
using System.Linq;
using game;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Example
{
    // A level's menus and helpers as the scene file holds them: the in-game menu with its confirm panel, the dialog on the
    // level controller, the tutorial entries and the hint chain with its skip panel, the inventory with the sandglass,
    // a puzzle piece and the cheats. Each helper adds one part to a level built by LevelBase.
    public static partial class Scenes
    {
        public static Sprite Sandglass { get { return Art("sandglass"); } }

        /// <summary>The HUD's menu button and the in-game menu (InGameMenu, GamePanel) under the level controller,
        /// with the confirm panel for restart and exit.</summary>
        public static InGameMenu InGameMenuUI(Level level)
        {
            GameObject lc = level.controller.gameObject;
            Btn("menu_button", lc, "%menu_button%").onClick.AddListener(() => level.controller.showInGameMenu(true));
            GameObject panel = UI("in_game_menu", lc, false);
            Add<Image>(panel);
            GamePanel main = Add<GamePanel>(panel);
            Label("title", panel, "%ingame_menu_title%");
            GameObject simple = UI("simple_panel", panel, false);
            Add<Image>(simple);
            GamePanel confirm = Add<GamePanel>(simple, "Parent", main);
            Label("title", simple, "");
            Btn("yes_button", simple, "%ingame_yes%");
            Btn("no_button", simple, "%ingame_no%").onClick.AddPersistentListener(new Action(confirm.Close));
            InGameMenu menu = Add<InGameMenu>(panel, "child_panels", new List<GameObject> { simple });
            Btn("continue_button", panel, "%ingame_continue%").onClick.AddPersistentListener(new Action(menu.closePanel));
            Btn("restart_button", panel, "%ingame_restart%").onClick.AddListener(() => menu.showSimplePanel("RestartScene"));
            Btn("exit_button", panel, "%ingame_exit%").onClick.AddListener(() => menu.showSimplePanel("MapScene"));
            level.controller.in_game_menu = panel;
            level.controller.ui_panels.Add(panel);
            return menu;
        }

        /// <summary>CDialog on the level controller; the level's config names the lines' key and one portrait per line
        /// (the opening lines, then the end lines; a line past the portraits keeps its side's last one).</summary>
        public static CDialog DialogUI(Level level, string key, string endKey, params Sprite[] portraits)
        {
            level.config.dialog_key = key;
            level.config.end_dialog_key = endKey;
            level.config.DialogSprites = portraits;
            GameObject panel = UI("dialog_panel", level.controller.gameObject, false);
            Add<Image>(panel);
            Image left = Add<Image>(UI("pers_left", panel)), right = Add<Image>(UI("pers_right", panel));
            Add<Image>(UI("circle_left", panel));
            Add<Image>(UI("circle_right", panel));
            GameObject bubbleLeft = UI("bubble_left", panel), bubbleRight = UI("bubble_right", panel);
            Add<Text>(UI("text", bubbleLeft));
            Add<Text>(UI("text", bubbleRight));
            level.controller.ui_panels.Add(panel);
            return Add<CDialog>(level.controller.gameObject, "dialog_panel", panel, "pers_left", left, "pers_right", right,
                "bubble_left", bubbleLeft, "bubble_right", bubbleRight, "persSprites", new Sprite[0], "strings_key", "", "end_events", new UnityEngine.Events.UnityEvent());
        }

        /// <summary>The panel that CLevelController.showTutorial fills, and the Tutorial object with its entries in turn:
        /// each entry shows its text until its object reaches the stage named (the first entry starts at once).</summary>
        public static Tutorial TutorialUI(Level level, params object[] textObjectStage)
        {
            GameObject panel = UI("tutorial_panel", level.controller.gameObject, false);
            Add<Image>(panel);
            Label("text", panel, "");
            Btn("close_button", panel, "%tutorial_close%").onClick.AddPersistentListener(new Action(level.controller.hideTutorial));
            level.controller.tutorial_panel = panel;

            GameObject root = Obj("Tutorial");
            TutorialEntry previous = null;
            for (int i = 0; i + 2 < textObjectStage.Length; i += 3)
            {
                var target = (CUniversalObject)textObjectStage[i + 1];
                GameObject go = Obj("entry" + (i / 3 + 1), root, false);
                go.transform.position = target.transform.position + new Vector3(0f, 1.5f, 0f);
                Add<SpriteRenderer>(Obj("arrow", go), "sprite", Art("arrow"));
                Add<SpriteRenderer>(Obj("panel", go), "sprite", Art("panel")).transform.localPosition = new Vector3(0f, 1.5f, 0f);
                TutorialEntry entry = Add<TutorialEntry>(go, "text", textObjectStage[i], "end_object", target,
                    "end_object_stage_name", textObjectStage[i + 2], "end_time", 600f);
                if (previous)
                    previous.next = entry;
                previous = entry;
            }
            return Add<Tutorial>(root, "individual_entries", new List<GameObject>());
        }

        /// <summary>A chain of hints (CTutorialControl, CTutorialHint) with arrows at objects or at a button named under the
        /// level controller, each hint with a skip button; the skip panel turns them all off. The chain starts when the
        /// opening dialog ends (its end event sends chainStart to the first hint, as the scene wires it).</summary>
        public static CTutorialControl HintsUI(Level level, params object[] textAndTarget)
        {
            GameObject canvas = UI("TutorialCanvas");
            Add<Canvas>(canvas);
            CTutorialControl control = Add<CTutorialControl>(canvas);
            GameObject skip = UI("Skip_tutorial", canvas, false);
            GameObject body = UI("body", skip);
            Add<Image>(body);
            Label("title", body, "%skip_tutorial%");
            Btn("yes_button", body, "%ingame_yes%");
            Btn("no_button", body, "%ingame_no%");

            GameObject arrow = UI("tutorial_arrow");
            Add<Image>(UI("arrow", arrow), "sprite", Art("arrow"));
            CTutorialArrow arrowPrefab = Host.Prefab(Add<CTutorialArrow>(arrow));

            var hints = new List<CTutorialHint>();
            for (int i = 0; i + 1 < textAndTarget.Length; i += 2)
            {
                GameObject go = UI("hint" + (i / 2 + 1), canvas);
                GameObject bubble = UI("bubble", go);
                Add<Image>(bubble);
                Label("text", bubble, (string)textAndTarget[i]);
                var config = new TutorialArrowConfig { tipObjectName = "", stopCount = 1 };
                if (textAndTarget[i + 1] is CUniversalObject)
                    config.universalObject = (CUniversalObject)textAndTarget[i + 1];
                else
                    config.tipObjectName = (string)textAndTarget[i + 1];
                CTutorialHint hint = Add<CTutorialHint>(go, "TutorialArrowConfigs", new[] { config }, "TutorialArrowPrefrab", arrowPrefab);
                Btn("skip_button", go, "%tutorial_skip%").onClick.AddPersistentListener(new Action(hint.SkipTutorial));
                if (hints.Count > 0)
                    hints[hints.Count - 1].nextHint = hint;
                hints.Add(hint);
            }
            CDialog dialog = level.controller.GetComponent<CDialog>();
            if (dialog && hints.Count > 0)
                dialog.end_events.AddListener(() => hints[0].SendMessage("chainStart"));
            return control;
        }

        /// <summary>The inventory panel (CUIinventory) with its slot prefab; the sandglass's click is registered by FreezeTimer.</summary>
        public static CUIinventory InventoryUI(Level level)
        {
            GameObject slot = UI("inv_slot");
            Image icon = Add<Image>(UI("icon", slot));
            Text count = Add<Text>(UI("count", slot));
            Image hg = Add<Image>(UI("hg", slot));
            GameObject buttonGo = UI("button", slot);
            Image buttonImage = Add<Image>(buttonGo, "enabled", false);
            Button button = Add<Button>(buttonGo, "enabled", false);
            game.InventoryObject item = Add<game.InventoryObject>(slot, "count_text", count, "icon_image", icon, "hg_image", hg,
                "button", button, "button_image", buttonImage);
            button.onClick.AddPersistentListener(new Action(item.onClick));
            Add<EventTrigger>(slot, "enabled", false);
            Add<ButtonBubble>(slot, "title", "inventory_use", "enabled", false);

            GameObject panel = UI("inventory", level.controller.gameObject);
            Add<FreezeTimer>(panel, "res", Sandglass, "activate_sound", Clip("sandglass"), "timer", 15f);
            return Add<CUIinventory>(panel, "inventory_panel", panel, "inv_prefab", Host.Prefab(item));
        }

        /// <summary>A puzzle piece: an object with one stage that PuzzlePart advances on a click, and the panel it shows.</summary>
        public static PuzzlePart PuzzlePiece(Level level, Vector3 position)
        {
            GameObject panel = UI("new_puzzle_panel", level.controller.gameObject, false);
            Add<Image>(panel);
            Label("text", panel, "%new_puzzle%");
            Label("text_first", panel, "%new_puzzle_first%").gameObject.SetActive(false);
            CUniversalObject piece = Uni("puzzle_piece", "puzzle_piece_title", position, NewStage("stage1", Res(), Res(), true, 0f));
            return Add<PuzzlePart>(piece.gameObject);
        }

        /// <summary>The cheat keys, kept only in a build with cheats: 1-4 add 50 food, wood, gold, mana.</summary>
        public static CLevelCheats Cheats(Level level)
        {
            return Add<CLevelCheats>(level.root, "cheatsResources", new[] { Food, Wood, Gold, Mana });
        }

        // Level 1's helpers: a dialog of two lines (and two at the end, the second without a portrait of its own), tutorial
        // entries for the field and the tree, hints at the well and at the menu button, the inventory (the chest holds a sandglass).
        static void Level1Helpers(Level level, CUniversalObject field, CUniversalObject tree, CUniversalObject well)
        {
            DialogUI(level, "level1_dialog", "level1_end_dialog", Art("d_king"), Art("d_hero"), Art("d_king"));
            TutorialUI(level, "tutorial_field", field, "cooldown", "tutorial_tree", tree, "grow");
            CTutorialControl hints = HintsUI(level, "%hint_well%", well, "%hint_menu%", "menu_button");
            InventoryUI(level);
            ShowHelpers(level, hints.transform.Find("Skip_tutorial").gameObject);
        }

        // Prints what the player sees of these parts change; with AutoPlay, clicks through the dialog and uses the sandglass.
        static void ShowHelpers(Level level, GameObject skipHints)
        {
            var seen = new Dictionary<string, string>();
            int frames = 0;
            Action<string, string> show = (what, now) =>
            {
                string was;
                if (now != null && (!seen.TryGetValue(what, out was) || was != now))
                    Console.WriteLine("  " + what + ": " + now);
                seen[what] = now;
            };
            OnFrame(() =>
            {
                CLevelController lc = level.controller;
                if (!lc || lc.objects_list.Count == 0)
                    return;
                CDialog dialog = lc.GetComponent<CDialog>();
                Text line = dialog.dialog_panel.GetComponentsInChildren<Text>().FirstOrDefault();
                show("dialog", dialog.dialog_panel.activeSelf && line ? line.text : "closed");
                GameObject simple = lc.in_game_menu.transform.Find("simple_panel").gameObject;
                show("menu", !lc.in_game_menu.activeSelf ? "closed" : simple.activeSelf ? "asks \"" + simple.transform.Find("title").GetComponent<Text>().text + "\"" : "open");
                show("tutorial", lc.tutorial_panel.activeSelf ? lc.tutorial_panel.GetComponentInChildren<Text>().text : "none");
                CTutorialHint hint = UnityEngine.Object.FindObjectsOfType<CTutorialHint>().FirstOrDefault(h => h.transform.Find("bubble").gameObject.activeSelf);
                show("hint", skipHints.activeSelf ? "asks \"" + skipHints.GetComponentInChildren<Text>().text + "\"" : hint ? hint.GetComponentInChildren<Text>().text : "none");
                game.InventoryObject[] items = lc.GetComponentsInChildren<game.InventoryObject>();
                show("inventory", items.Length == 0 ? "empty" : string.Join(", ", items.Select(i => i.icon_image.sprite.name + " " + i.count_text.text)));
                show("star timer", CLevelTiming.Instance.freeze_icon.activeSelf ? "frozen" : "runs");
                show("game speed", Time.timeScale == 0f ? "paused" : "x" + Time.timeScale);
                GameObject puzzle = lc.transform.Find("new_puzzle_panel").gameObject;
                show("puzzle", puzzle.activeSelf ? string.Join(" ", puzzle.GetComponentsInChildren<Text>().Select(t => t.text)) : null);
                if (!AutoPlay || ++frames % 30 != 0)
                    return;
                if (dialog.dialog_panel.activeSelf)
                {
                    Host.MouseButton(0, true);
                    Host.MouseButton(0, false);
                }
                else if (items.Length > 0 && items[0].button.enabled)
                    items[0].button.onClick.Invoke();
            });
        }
    }
}
