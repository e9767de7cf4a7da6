using System;
using game;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static partial class Scenes
    {
        /// <summary>The build type the player's GameController holds.</summary>
        public static BUILDS_TYPE BuildType = BUILDS_TYPE.STANDART;

        // The first scene: the persistent game objects, and the logo image that CLogoScene fades.
        [Scene("LogoScene")]
        static void LogoScene()
        {
            var cursor = new Texture2D(32, 32);
            Add<GameController>(Obj("GameController"), "build_type", BuildType, "game_cursor", cursor, "hit_cursor", cursor,
                "finger_cursor", cursor, "build_cursor", cursor, "attack_cursor", cursor, "heal_cursor", cursor);
            Add<CSceneManager>(Obj("SceneManager"));
            GameObject canvas = UI("Canvas");
            Add<Canvas>(canvas);
            Image logo = Add<Image>(UI("logo", canvas));
            Add<CLogoScene>(canvas, "mainImage", logo);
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
