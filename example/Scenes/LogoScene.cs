/*
 * Builds the first scene. It creates the game's controller objects: the GameController with its
 * build type and cursor textures, the scene and text managers, a sound manager fed with silent
 * placeholder clips, the screen-resolution controller and the levels config. It then adds a canvas
 * whose logo Image is handed to CLogoScene. A per-frame callback prints the size of the logo's
 * texture each time the Image's sprite changes.
 */
using System;
using System.Collections.Generic;
using game;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static partial class Scenes
    {
        /// <summary>The build type the player's GameController holds.</summary>
        public static BUILDS_TYPE BuildType = BUILDS_TYPE.STANDART;

        /// <summary>A blank placeholder clip of the given length.</summary>
        public static AudioClip Clip(string name, float seconds = 1f)
        {
            // The clip has one channel at 100 samples a second, so its length in samples is
            // seconds * 100: 120 s gives 12000 samples and 0.2 s gives 20. The int cast truncates,
            // so anything under 0.01 s yields 0 samples.
            return AudioClip.Create(name, (int)(seconds * 100), 1, 100, false);
        }

        // The first scene: the game's persistent objects, and the logo image that CLogoScene fades.
        [Scene("LogoScene")]
        static void LogoScene()
        {
            // A single 32x32 texture is reused for all six cursor fields of GameController.
            var cursor = new Texture2D(32, 32);
            Add<GameController>(Obj("GameController"), "build_type", BuildType, "game_cursor", cursor, "hit_cursor", cursor,
                "finger_cursor", cursor, "build_cursor", cursor, "attack_cursor", cursor, "heal_cursor", cursor);
            Add<CSceneManager>(Obj("SceneManager"));
            Add<TextReplaceController>(Obj("TextReplaceController"));
            GameObject sound = Obj("SoundManager");
            Add<AudioSource>(sound, "playOnAwake", false, "loop", true);
            var levelMusic = new List<AudioClip>();
            // Eighteen tracks, level_music1 to level_music18, each 120 s long, go into the
            // levelsSounds list.
            for (int i = 1; i <= 18; i++)
                levelMusic.Add(Clip("level_music" + i, 120f));
            Add<CSoundManager>(sound, "main_menu", Clip("main_menu", 120f), "map", Clip("map", 120f), "cartoon_soft", Clip("cartoon_soft", 60f),
                "cartoon_hard", Clip("cartoon_hard", 60f), "levelsSounds", levelMusic, "buttonClickClip", Clip("click", 0.2f), "buttonHitClip", Clip("hit", 0.2f));
            Add<CScreenResolutionController>(Obj("ScreenResolutionController"));
            Add<CLevelsConfig>(Obj("LevelsConfig"), "gold_times", new float[] { 300f, 320f, 340f, 360f, 380f });

            GameObject canvas = UI("Canvas");
            Add<Canvas>(canvas);
            Image logo = Add<Image>(UI("logo", canvas));
            Add<CLogoScene>(canvas, "mainImage", logo);
            // Because shown starts as null, the first sprite the Image gets is printed. After that
            // a line is written only when the sprite reference changes. The logo check uses
            // Unity's object truth test, so the callback does nothing once the Image is destroyed.
            Sprite shown = null;
            OnFrame(() =>
            {
                if (logo && logo.sprite != shown)
                {
                    shown = logo.sprite;
                    Console.WriteLine("  logo: " + shown.texture.width + "x" + shown.texture.height);
                }
            });
        }
    }
}
