/*
 * Builds the two extras menus in code: a soundtrack screen run by a SaveSoundScene component and a
 * wallpaper screen run by a SaveWallpaperScene component. Each scene method creates a canvas, the
 * back button and its widgets, and wires clicks and toggles to the component's methods, passing
 * the clicked widget or a string as the argument. It then hands the component its sprites, rows
 * and names through Set. A per-frame callback in each scene builds one summary line of what is on
 * screen and prints it only when that line changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using game;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static partial class Scenes
    {
        /// <summary>The soundtrack's melodies, by the clip names that SaveSoundScene shows and copies (assets/music/NAME.mp3).</summary>
        public static readonly string[] Melodies = { "OST_main_menu", "OST_map", "OST_cartoon", "OST_level1", "OST_level2" };

        /// <summary>The wallpapers, by the names that SaveWallpaperScene reads (assets/wallpapers/NAME(WxH).jpg).</summary>
        public static readonly string[] Wallpapers = { "wallpaper1", "wallpaper2", "wallpaper3", "wallpaper4" };

        /// <summary>
        /// Builds a 240x60 button with a background image and a label, and returns the Button so
        /// the caller can attach a listener. A key such as "extras_back" becomes the label
        /// "%extras_back%". A null key, which the soundtrack row's save button passes, leaves the
        /// label empty.
        /// </summary>
        static Button ExtrasButton(string name, GameObject parent, float x, float y, string key)
        {
            GameObject go = MapUI(name, parent, x, y, 240f, 60f);
            Add<Image>(go);
            MapText("Text", go, key == null ? "" : "%" + key + "%");
            return Add<Button>(go);
        }

        /// <summary>The back button a menu scene holds: CSceneManager leads back to the main menu.</summary>
        static void BackButton(GameObject canvas)
        {
            ExtrasButton("back_button", canvas, -800f, -480f, "extras_back").onClick.AddListener(() => CSceneManager.Instance.moveToScene("MainMenuScene"));
        }

        // The soundtrack: a row for the first melody (SaveSoundScene copies it for the others) with its play and save
        // buttons, and the folder button.
        [Scene("SaveSoundScene")]
        static void SaveSoundScene()
        {
            GameObject canvas = MapUI("Canvas", null, 0f, 0f, 1920f, 1080f);
            Add<Canvas>(canvas);
            BackButton(canvas);
            GameObject panel = MapUI("soundtrack_panel", canvas, 0f, 0f, 1200f, 900f);
            Sprite play = MapSprite("play"), stop = MapSprite("stop");
            // The source starts silent; the frame report reads its isPlaying and clip to show what
            // is playing.
            AudioSource source = Add<AudioSource>(panel, "playOnAwake", false);
            var sound = Add<SaveSoundScene>(panel);
            GameObject row = MapUI("row", UI("list", panel), 0f, 300f, 1000f, 80f);
            Add<Image>(row);
            MapText("sound_name", row);
            GameObject playButton = MapUI("play", row, -400f, 0f, 60f, 60f);
            Add<Image>(playButton, "sprite", play);
            // The play button passes its own GameObject, so the handler gets the exact button that
            // was clicked; the save button below passes its Button the same way.
            Add<Button>(playButton).onClick.AddPersistentListener((Action<GameObject>)sound.playButtonClick, playButton);
            Button save = ExtrasButton("save", row, 400f, 0f, null);
            save.onClick.AddPersistentListener((Action<Button>)sound.copyFile, save);
            Text saved = MapText("save_text", panel);
            ExtrasButton("open_folder", panel, 0f, -400f, "extras_open_folder").onClick.AddPersistentListener((Action)sound.goToFolder);
            Set(sound, "play_sprite", play);
            Set(sound, "stop_sprite", stop);
            Set(sound, "dark_line_sprite", MapSprite("dark_line"));
            Set(sound, "light_line_sprite", MapSprite("light_line"));
            // Each name in Melodies becomes a clip, in array order, so the component gets five
            // clips but only one built row.
            Set(sound, "melodies", Melodies.Select(m => Clip(m, 150f)).ToList());
            Set(sound, "melody_rows", new List<GameObject> { row });
            Set(sound, "save_text", saved.gameObject);

            // Holds the last line printed. Starting at null makes the first frame print, because
            // the built line is never null.
            string shown = null;
            OnFrame(() =>
            {
                // After the scene is left, the destroyed panel tests false and the callback stops
                // reporting.
                if (!panel)
                    return;
                foreach (Button b in panel.GetComponentsInChildren<Button>()) // named by their rows, so that the player tells them apart
                    if ((b.name == "play" || b.name == "save") && b.transform.parent.name != "row") // once Start has numbered the rows
                        b.gameObject.name = b.name + b.transform.parent.name;
                // Example: two row texts A and B, the source playing a clip named A and the save
                // text hidden give "  soundtrack: A, B; playing A". An active save text appends
                // its text after another semicolon.
                string now = "  soundtrack: " + string.Join(", ", panel.GetComponentsInChildren<Text>().Where(t => t.name == "sound_name").Select(t => t.text))
                    + (source.isPlaying ? "; playing " + source.clip.name : "") + (saved.gameObject.activeSelf ? "; " + saved.text : "");
                if (now != shown)
                    Console.WriteLine(shown = now);
            });
        }

        // The wallpapers: the thumbnails, and the big picture with its two sizes, the wallpaper and folder buttons.
        [Scene("SaveWallpaperScene")]
        static void SaveWallpaperScene()
        {
            GameObject canvas = MapUI("Canvas", null, 0f, 0f, 1920f, 1080f);
            Add<Canvas>(canvas);
            BackButton(canvas);
            GameObject wallPanel = MapUI("wallpapers_panel", canvas, 0f, 0f, 1200f, 900f);
            var wall = Add<SaveWallpaperScene>(wallPanel);
            // The big picture is built with false as its third argument, and the report prints the
            // big-picture line only while big.activeSelf is true.
            GameObject small = UI("small_pictures", wallPanel), big = UI("big_picture", wallPanel, false);
            var thumbnails = new List<Image>();
            for (int i = 0; i < Wallpapers.Length; i++)
            {
                // The four thumbnails, small1 to small4, are each 256x144 and sit 300 apart at x =
                // -450, -150, 150 and 450.
                GameObject go = MapUI("small" + (i + 1), small, -450f + i * 300f, 100f, 256f, 144f);
                Image image = Add<Image>(go);
                // Each thumbnail's click passes its own Image to showBigImage, so the handler
                // knows which one was chosen.
                Add<Button>(go).onClick.AddPersistentListener((Action<Image>)wall.showBigImage, image);
                thumbnails.Add(image);
            }
            Image picture = Add<Image>(MapUI("picture", big, 0f, 100f, 960f, 540f));
            // Makes one resolution toggle on the big picture. Its label and the string its
            // listener passes to setPictureResolution are the same text, such as "(1920x1080)", in
            // the "(WxH)" form of the wallpaper file names.
            Func<string, float, Toggle> size = (res, x) =>
            {
                GameObject go = MapUI(res, big, x, -250f, 240f, 60f);
                MapText("Label", go, res);
                Toggle t = Add<Toggle>(go);
                t.onValueChanged.AddPersistentListener((Action<string>)wall.setPictureResolution, res);
                return t;
            };
            Toggle wide = size("(1920x1080)", -200f), square = size("(1280x1024)", 200f);
            Button setWallpaper = ExtrasButton("set_wallpaper", big, 0f, -330f, "extras_set_wallpaper");
            setWallpaper.onClick.AddPersistentListener((Action)wall.SetWallpaper);
            ExtrasButton("open_folder", wallPanel, -200f, -400f, "extras_open_folder").onClick.AddPersistentListener((Action)wall.goToFolder);
            ExtrasButton("back", wallPanel, 200f, -400f, "extras_back").onClick.AddPersistentListener((Action)wall.onBackButtonPress);
            Text hint = MapText("text", wallPanel);
            Set(wall, "SmallePicturesPanel", small);
            Set(wall, "BigPicturePanel", big);
            Set(wall, "toggle1", wide);
            Set(wall, "toggle2", square);
            Set(wall, "BigPicture", picture);
            Set(wall, "setWallPapersButton", setWallpaper);
            Set(wall, "small_images", thumbnails);
            Set(wall, "text", hint);
            // image_names and small_images are built in the same order and have the same length,
            // so index i in one matches index i in the other.
            Set(wall, "image_names", Wallpapers.ToList());

            string shown = null;
            OnFrame(() =>
            {
                if (!wallPanel)
                    return;
                // Picks one of three lines. While the panel is inactive it prints "closed". With
                // the big picture open it prints that picture's texture size, or "none", plus the
                // hint. Otherwise it lists every thumbnail. For example, with only small1 holding
                // a 256x144 texture: "  wallpapers: small1 256x144, small2 none, small3 none,
                // small4 none".
                string now = !wallPanel.activeSelf ? "  wallpapers: closed" : big.activeSelf
                    ? "  wallpapers: big picture " + (picture.sprite != null ? picture.sprite.texture.width + "x" + picture.sprite.texture.height : "none") + "; " + hint.text
                    : "  wallpapers: " + string.Join(", ", thumbnails.Select(t => t.name + (t.sprite != null ? " " + t.sprite.texture.width + "x" + t.sprite.texture.height : " none")));
                if (now != shown)
                    Console.WriteLine(shown = now);
            });
        }
    }
}
