/*
 * Builds the main menu on one canvas around CMainMenuScene. Each popup is created hidden with its
 * own GamePanel, and buttons are wired either as persistent listeners through Press or as runtime
 * lambdas. NewPlayerPanel receives the difficulty toggles, the five slot Texts, the create and
 * error panels and the name label it shares with the menu. Label, Btn, Tgl and Sld each build a UI
 * object with a child Text named "label". A per-frame callback assembles one line of visible
 * state, prints it whenever it changes, and also reports each click sound as it starts.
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
    public static partial class Scenes
    {
        // The main menu: its buttons, the players panel with its create and error panels, the settings panel, the
        // game-mode panel with the difficulty toggles, and the panel that says the collection is still closed.
        // Texts written as %key% are filled by TextReplaceController when the scene loads.
        [Scene("MainMenuScene")]
        static void MainMenuScene()
        {
            GameObject canvas = UI("Canvas");
            Add<Canvas>(canvas);
            var menu = Add<CMainMenuScene>(canvas);
            Label("title", canvas, "%TitleName%");
            Label("copyright", canvas, "%copyright_text%");

            // the collection is closed
            GameObject closed = UI("collection_close_panel", canvas, false);
            GamePanel closedPanel = Add<GamePanel>(closed);
            Label("title", closed, "%MainMenu_CollectionClosed%");
            Press(Btn("collection_ok_button", closed, "%OK%"), closedPanel.Close);

            // game mode: the difficulty toggles; on the first Play only "continue" shows, later OK and close
            GameObject mode = UI("game_mode_panel", canvas, false);
            GamePanel modePanel = Add<GamePanel>(mode);
            Label("title", mode, "%GameMode_Title%");
            GameObject modes = UI("modes", mode);
            Toggle[] modeToggles = { Tgl("normal_toggle", modes, "%GameMode_Normal%"), Tgl("easy_toggle", modes, "%GameMode_Easy%"),
                Tgl("hard_toggle", modes, "%GameMode_Hard%") };
            // The normal toggle starts on. This happens before Group and the resetDifficulty
            // listeners are attached, so none of them run for this starting state.
            Set(modeToggles[0], "m_IsOn", true);
            Group(modeToggles);
            GameObject buttons = UI("buttons", mode);
            Press(Btn("mode_ok_button", buttons, "%OK%"), modePanel.Close);
            Press(Btn("close_button", mode, "X"), modePanel.Close);
            // The continue button is created inactive and gets a runtime listener that goes
            // straight to MapScene.
            Btn("continue_button", mode, "%Continue%", false).onClick.AddListener(() => menu.moveToScene("MapScene"));

            // settings
            GameObject settings = UI("settings_panel", canvas, false);
            GamePanel settingsPanel = Add<GamePanel>(settings);
            // The settings panel carries its own AudioSource holding a half-second sample clip
            // that does not play on awake.
            Add<AudioSource>(settings, "playOnAwake", false, "clip", Clip("example_sound", 0.5f));
            Label("title", settings, "%Settings_Title%");
            GameObject warning = UI("warning_panel", settings, false);
            Label("title", warning, "%Settings_WindowedWarning%");
            // The warning is a plain object rather than a GamePanel, so its OK button simply
            // deactivates it.
            Btn("warning_ok_button", warning, "%OK%").onClick.AddListener(() => warning.SetActive(false));
            // The controls are created inline as Add's arguments and then read back from the
            // returned component's fields below. This relies on Add having stored them under these
            // member names.
            var control = Add<SettingsPanelControl>(settings, "soundSlider", Sld("sound_slider", settings, "%Settings_Sound%"),
                "misucSlider", Sld("music_slider", settings, "%Settings_Music%"), "cursorButton", Tgl("cursor_toggle", settings, "%Settings_Cursor%"),
                "full_screen_button", Tgl("full_screen_toggle", settings, "%Settings_FullScreen%"),
                "hints_button", Tgl("hints_toggle", settings, "%Settings_Hints%"), "warningPanel", warning);
            // Both sliders and the cursor and hints toggles all call applySettings. Only the
            // full-screen toggle calls changeVideoMode.
            foreach (Slider s in new[] { control.soundSlider, control.misucSlider })
                s.onValueChanged.AddPersistentListener(new UnityAction(control.applySettings));
            control.cursorButton.onValueChanged.AddPersistentListener(new UnityAction(control.applySettings));
            control.hints_button.onValueChanged.AddPersistentListener(new UnityAction(control.applySettings));
            control.full_screen_button.onValueChanged.AddPersistentListener(new UnityAction(control.changeVideoMode));
            Press(Btn("settings_ok_button", settings, "%OK%"), settingsPanel.Close);

            // players: five slots, each a name with a mark for the selected one; the create and error panels inside
            GameObject players = UI("players_panel", canvas, false);
            GamePanel playersPanel = Add<GamePanel>(players);
            // The players list starts empty and is filled with one Text per slot by the loop that
            // follows.
            var panel = Add<NewPlayerPanel>(players, "main", menu, "modeButtons", modeToggles.ToList(), "players", new List<Text>());
            for (int i = 0; i < modeToggles.Length; i++)
            {
                // The copy is needed because a C# for loop shares one variable across iterations.
                // Without it every lambda would see the final value, 3 here and 5 in the slot
                // loop.
                int index = i;
                // resetDifficulty runs whenever a toggle turns on or off, receiving the toggle's
                // position: 0 normal, 1 easy, 2 hard.
                modeToggles[i].onValueChanged.AddListener(on => panel.resetDifficulty(index));
            }
            Label("title", players, "%Players_Title%");
            for (int i = 0; i < 5; i++)
            {
                int index = i;
                // The button object holds only an Image and a Button. GetComponentInChildren
                // therefore finds the child "label" Text, and passing true includes it even if it
                // is inactive.
                Button slot = Btn("player" + i, players, "");
                panel.players.Add(slot.GetComponentInChildren<Text>(true));
                // Each slot's selection mark starts hidden.
                UI("mark", slot.gameObject, false);
                slot.onClick.AddListener(() => panel.setActiveIndex(index));
            }
            Button create = Btn("create_button", players, "%Players_Create%");
            create.onClick.AddListener(() => panel.activateCreatePanel(true));
            Press(Btn("delete_button", players, "%Players_Delete%"), panel.deleteSelectedPlayer);
            Press(Btn("select_button", players, "%OK%"), panel.loadSelectedPlayer);

            GameObject createPanel = UI("create_panel", players, false);
            // The create panel's GamePanel is given the players panel as its Parent.
            Add<GamePanel>(createPanel, "Parent", playersPanel);
            Label("title", createPanel, "%CreatePlayer_Title%");
            GameObject field = UI("input_field", createPanel);
            // Two empty Text children are placed inside the field before the InputField component
            // is added.
            Label("Text", field, "");
            Label("Text1", field, "");
            panel.input_field = Add<InputField>(field);
            panel.input_field.onValueChanged.AddPersistentListener(new UnityAction(panel.OnTextChange));
            panel.create_panel_ok_button = Btn("create_ok_button", createPanel, "%OK%");
            Press(panel.create_panel_ok_button, panel.createNewPlayer);
            panel.create_panel_cancel_button = Btn("create_cancel_button", createPanel, "%Cancel%");
            panel.create_panel_cancel_button.onClick.AddListener(() => panel.activateCreatePanel(false));
            // create_panel is assigned only after its buttons have been wired.
            panel.create_panel = createPanel;

            panel.error_panel = UI("error_panel", players, false);
            GamePanel errorPanel = Add<GamePanel>(panel.error_panel);
            // The empty title Text is kept in error so the per-frame line can quote the message
            // whenever the error panel is showing.
            Text error = Label("title", panel.error_panel, "");
            Press(Btn("error_ok_button", panel.error_panel, "%OK%"), errorPanel.Close);

            // the menu's own buttons; the puzzle button carries the attention mark
            Button playerButton = Btn("player_button", canvas, "");
            Press(playerButton, playersPanel.Open);
            // The player button's label Text is given to both NewPlayerPanel and CMainMenuScene,
            // so both write to the same label.
            panel.player_name_button = menu.playerName = playerButton.GetComponentInChildren<Text>(true);
            Press(Btn("play_button", canvas, "%MainMenu_Play%"), menu.moveToMapSceneStandart);
            Press(Btn("collection_button", canvas, "%MainMenu_Collection%"), menu.moveToMapSceneCollection);
            Press(Btn("mode_button", canvas, "%MainMenu_GameMode%"), modePanel.Open);
            Press(Btn("settings_button", canvas, "%MainMenu_Settings%"), settingsPanel.Open);
            Button puzzle = Btn("puzzle_button", canvas, "%MainMenu_Puzzle%");
            puzzle.onClick.AddListener(() => menu.moveToScene("PuzzleScene"));
            // The attention mark starts hidden and is looked up again by name further down.
            UI("attention", puzzle.gameObject, false);
            Btn("guide_button", canvas, "%MainMenu_Guide%").onClick.AddListener(() => menu.moveToScene("GuideScene"));
            Btn("music_button", canvas, "%MainMenu_Music%").onClick.AddListener(() => menu.moveToScene("SaveSoundScene"));
            Btn("wallpapers_button", canvas, "%MainMenu_Wallpapers%").onClick.AddListener(() => menu.moveToScene("SaveWallpaperScene"));
            Press(Btn("quit_button", canvas, "%MainMenu_Quit%"), menu.quitGame);
            GameObject bubble = UI("bubble", canvas, false);
            Label("text", bubble, "");
            Set(menu, "bubble", bubble);
            Set(menu, "collection_close_panel", closedPanel);
            Set(menu, "game_mode_panel", modePanel);

            // what the player sees change: the welcome, panels, the error, the mark, music, clicks, cursor and difficulty
            GamePanel[] panels = { playersPanel, createPanel.GetComponent<GamePanel>(), errorPanel, settingsPanel, modePanel, closedPanel };
            GameObject attention = puzzle.transform.Find("attention").gameObject;
            // The sound manager's sources are looked up once, when the scene is built. Below,
            // sound[0] is read as the music source and sound[1] as the click source.
            AudioSource[] sound = UnityEngine.Object.FindObjectOfType<CSoundManager>().GetComponents<AudioSource>();
            string seen = null;
            float clickTime = 0f;
            OnFrame(() =>
            {
                // Once the canvas is destroyed, the callback returns without doing anything.
                if (!canvas)
                    return;
                // A sample line: welcome "", players_panel open, mode normal, music main_menu at
                // 1.00, sound 1.00, game cursor, windowed. Open panels are those active in the
                // hierarchy, and the mode lists toggle names without "_toggle".
                string now = "welcome \"" + panel.player_name_button.text + "\"" + (attention.activeSelf ? ", attention mark" : "")
                    + string.Concat(panels.Where(p => p.gameObject.activeInHierarchy).Select(p => ", " + p.name + " open"))
                    + (error.gameObject.activeInHierarchy ? " (\"" + error.text + "\")" : "")
                    + ", mode " + string.Join("/", modeToggles.Where(t => t.isOn).Select(t => t.name.Replace("_toggle", "")))
                    + ", music " + (sound[0].isPlaying ? sound[0].clip.name : "none") + " at " + sound[0].volume.ToString("0.00")
                    + ", sound " + CSoundManager.soundVolume.ToString("0.00") + ", " + (Cursor.current == null ? "system" : "game") + " cursor"
                    + ", " + (Screen.fullScreen ? "full screen" : "windowed");
                // The assignment sits inside the print, so seen is updated only when a new line is
                // written.
                if (now != seen)
                    Console.WriteLine("  menu: " + (seen = now));
                // clickTime holds the click source's playback time from the previous frame. A
                // click that has just started is back near 0, at or below that time, so it is
                // printed; for example 0.01 s after 0.15 s. While one click keeps playing its time
                // grows and nothing is printed. When the source is idle, clickTime is set to
                // float.MaxValue, so the next click is always reported.
                if (sound[1].isPlaying && sound[1].time <= clickTime)
                    Console.WriteLine("  sound: " + sound[1].clip.name);
                clickTime = sound[1].isPlaying ? sound[1].time : float.MaxValue;
            });
        }

        /// <summary>
        /// Creates a child UI object named name under parent, with a Text component set to text.
        /// </summary>
        static Text Label(string name, GameObject parent, string text)
        {
            return Add<Text>(UI(name, parent), "text", text);
        }

        /// <summary>
        /// The Image is added before the label and the Button, so the button has a graphic. Passing
        /// false for active creates the button hidden.
        /// </summary>
        static Button Btn(string name, GameObject parent, string text, bool active = true)
        {
            GameObject go = UI(name, parent, active);
            Add<Image>(go);
            Label("label", go, text);
            return Add<Button>(go);
        }

        /// <summary>
        /// The toggle gets only a label Text; no graphic or ToggleGroup is attached to it.
        /// </summary>
        static Toggle Tgl(string name, GameObject parent, string text)
        {
            GameObject go = UI(name, parent);
            Label("label", go, text);
            return Add<Toggle>(go);
        }

        /// <summary>
        /// The slider gets only a label Text; no fill or handle objects are created.
        /// </summary>
        static Slider Sld(string name, GameObject parent, string text)
        {
            GameObject go = UI(name, parent);
            Label("label", go, text);
            return Add<Slider>(go);
        }

        // a button wired in the scene file to a method without arguments
        static void Press(Button button, UnityAction handler)
        {
            // A persistent listener, unlike AddListener, is stored as part of the event's
            // serialized call list.
            button.onClick.AddPersistentListener(handler);
        }

        // what the scene's ToggleGroup does: one toggle on at a time, the one on stays on when pressed again
        static void Group(Toggle[] toggles)
        {
            foreach (Toggle toggle in toggles)
            {
                Toggle t = toggle;
                t.onValueChanged.AddListener(on =>
                {
                    // When a toggle turns on, every other toggle is switched off, which triggers
                    // their own listeners. Those see on false while t is still on, so they do
                    // nothing. If a toggle turns off and none is left on, it is switched back on.
                    // For example, with normal on, pressing hard turns normal off and leaves only
                    // hard on.
                    if (on)
                        foreach (Toggle other in toggles.Where(o => o != t))
                            other.isOn = false;
                    else if (!toggles.Any(o => o.isOn))
                        t.isOn = true;
                });
            }
        }
    }
}
