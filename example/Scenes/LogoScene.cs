using System;
using game;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static partial class Scenes
    {
        // The first scene: the persistent game objects, and the logo image that CLogoScene fades.
        [Scene("LogoScene")]
        static void LogoScene()
        {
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
