/*
 * Builds each of the eight cartoon scenes from its number: a CartoonController pointing at the
 * next scene, two comics whose subscenes give picture names and text keys, two texts, a
 * full-screen transparent Next button and a Skip button, both bound to the controller. A frame
 * hook prints the shown comic, its picture and the texts whenever the texts change.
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
        // A cartoon: two comics of pictures with their texts, a Next button and a Skip button. Cartoon1 plays before
        // level 1 and leads to it; the others play after a level and lead back to the map. The ending's second comic
        // is shown only to a player who has found an anh part.
        [Scene("Cartoon1", "Cartoon2", "Cartoon3", "Cartoon4", "Cartoon5", "Cartoon6", "Cartoon7", "Cartoon8")]
        static void Cartoon(string sceneName)
        {
            // The number follows "Cartoon", so Cartoon7 gives 7.
            int n = int.Parse(sceneName.Substring("Cartoon".Length));
            GameObject canvas = MapUI("Canvas", null, 0f, 0f, 1920f, 1080f);
            Add<Canvas>(canvas);
            var controller = Add<CartoonController>(canvas, "next_scene", n == 1 ? "Level_1" : "MapScene");

            var comics = new List<CartoonScene>();
            foreach (int k in new[] { 1, 2 })
            {
                GameObject comic = UI("comics" + k, canvas);
                Image image = Add<Image>(UI("image", comic));
                var subscenes = new List<CartoonSubscene>();
                // Comic 1 has two subscenes and comic 2 has one; for Cartoon3, comic 1, subscene 2
                // the picture is cartoon3_1_2 and the texts are cartoon3_1_2_1 and cartoon3_1_2_2.
                for (int s = 1; s <= (k == 1 ? 2 : 1); s++)
                {
                    GameObject bubble = UI("bubble" + s, comic, false);
                    Add<Image>(bubble);
                    subscenes.Add(new CartoonSubscene
                    {
                        img = MapSprite("cartoon" + n + "_" + k + "_" + s, 16, 9),
                        strings = new List<string> { "cartoon" + n + "_" + k + "_" + s + "_1", "cartoon" + n + "_" + k + "_" + s + "_2" },
                        bubbles = new List<GameObject> { bubble }
                    });
                }
                image.sprite = subscenes[0].img;
                // Only comic 2 of Cartoon8 is given the all_anh_parts property.
                comics.Add(Add<CartoonScene>(comic, "profile_property", n == 8 && k == 2 ? "all_anh_parts" : "", "comics_image", image,
                    "subscenes", subscenes));
            }
            var texts = new List<Text> { MapText("text1", canvas, "", false), MapText("text2", canvas, "", false) };
            Set(controller, "comics", comics);
            Set(controller, "texts", texts);

            // The Next button fills the canvas with a transparent image, so a click anywhere on it
            // calls next.
            GameObject next = MapUI("next_button", canvas, 0f, 0f, 1920f, 1080f);
            Add<Image>(next, "color", new Color(0f, 0f, 0f, 0f));
            Add<Button>(next).onClick.AddPersistentListener((Action)controller.next);
            GameObject skip = MapUI("skip_button", canvas, 850f, -480f, 160f, 60f);
            Add<Image>(skip);
            Add<Button>(skip).onClick.AddPersistentListener((Action)controller.closeCartoon);
            MapText("Text", skip, "%cartoon_skip%");

            string shown = "";
            OnFrame(() =>
            {
                CartoonScene comic = comics.FirstOrDefault(c => c && c.gameObject.activeInHierarchy);
                string now = string.Join(" / ", texts.Where(t => t && t.gameObject.activeSelf).Select(t => t.text));
                // shown is updated only when something is printed, and nothing is printed while no
                // comic is active, so each change of the texts is reported once.
                if (comic != null && now != shown)
                    Console.WriteLine("  cartoon: " + comic.name + ", picture " + comic.comics_image.sprite.name + ": " + (shown = now));
            });
        }
    }
}
