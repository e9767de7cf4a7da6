using System;
using System.Collections.Generic;
using game;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Example
{
    public static partial class Scenes
    {
        /// <summary>A minigame the map's mini-game button "Level_N" leads to (MapButtonConfig.GoToSceneName = scene).</summary>
        public struct MiniGame
        {
            public int level;
            public string scene;
            public MINIGAME_TYPE type;
            public MiniGame(int level, string scene, MINIGAME_TYPE type) { this.level = level; this.scene = scene; this.type = type; }
        }

        /// <summary>The minigames on the map besides the tournaments (levels 101-104, whose wins the map's award counts).
        /// The race saves under the number its scene name ends with plus 100, the bat shooting under
        /// GameController.Current_level_number (which the map sets to the button's number).</summary>
        public static readonly MiniGame[] MiniGames =
        {
            new MiniGame(105, "AncientEgypt_1_5", MINIGAME_TYPE.MiniGame_Icons),
            new MiniGame(106, "MajongScene", MINIGAME_TYPE.MiniGame_Icons),
            new MiniGame(107, "CardGameScene", MINIGAME_TYPE.MiniGame_Icons),
            new MiniGame(10002, "BatShootingScene", MINIGAME_TYPE.MiniGame_Shooting),
        };

        static Camera MainCamera(float size)
        {
            GameObject go = Obj("Main Camera");
            go.tag = "MainCamera";
            go.transform.position = new Vector3(0f, 0f, -10f);
            return Add<Camera>(go, "orthographicSize", size);
        }

        static Text LabelText(string name, GameObject parent, string text = "", bool active = true)
        {
            return Add<Text>(UI(name, parent, active), "text", text);
        }

        static Button Press(string name, GameObject parent, UnityAction onClick, bool active = true)
        {
            Button b = Add<Button>(UI(name, parent, active));
            Add<Image>(b.gameObject);
            if (onClick != null)
                b.onClick.AddListener(onClick);
            return b;
        }

        static RectTransform Place(GameObject go, float x, float y, float width = 100f, float height = 100f)
        {
            var rt = (RectTransform)go.transform;
            rt.anchoredPosition = new Vector2(x, y);
            rt.sizeDelta = new Vector2(width, height);
            return rt;
        }

        /// <summary>The in-game menu the minigames share: continue, restart and exit, and the panel that asks before leaving
        /// (its "yes_button" is wired by the game's showSimplePanel).</summary>
        static GameObject MenuPanel(GameObject parent, UnityAction resume, UnityAction restart, UnityAction exit, out GameObject simple)
        {
            GameObject panel = UI("in_game_menu_panel", parent, false);
            Add<Image>(panel);
            LabelText("menu_title", panel, "Paused");
            Press("continue_button", panel, resume);
            Press("restart_button", panel, restart);
            Press("exit_button", panel, exit);
            GameObject ask = UI("simple_panel", panel, false);
            simple = ask;
            LabelText("title", ask);
            Press("yes_button", ask, null);
            Press("no_button", ask, () => ask.SetActive(false));
            return panel;
        }
    }
}
