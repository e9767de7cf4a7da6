/*
 * Builds the mahjong scene from MajongLayers. Each layer becomes a GameObject, and each cell
 * becomes a chip with a sprite, a collider, a transparent selection overlay and a MajongChip; hole
 * cells are created inactive. MajongController receives the layers, the grid width, the type
 * count, the fireworks, the result panel and the in-game menu. A timer sits on the same object,
 * and Show lines report the chips left, the free chips, the result and the menu state.
 */
using System.Collections.Generic;
using System.Linq;
using game;
using Majong;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Example
{
    public static partial class Scenes
    {
        // Chip types of the board, row by row (4 wide); -1 is a hole. The two chips of the top layer are the only free
        // pair at the start; once they are gone the free corners are all different and the board is rearranged.
        static readonly int[][] MajongLayers =
        {
            new[] { 0, 2, 3, 1,
                    4, 0, 1, 4,
                    2, 5, 5, 3 },
            new[] { -1, -1, -1, -1,
                    -1, 6, 6, -1,
                    -1, -1, -1, -1 },
        };

        // Mahjong: chips on two layers, a free chip is taken with another free chip of its type.
        [Scene("MajongScene")]
        static void MajongScene()
        {
            MainCamera(5f);
            const int width = 4;
            // There is one sprite per chip type, 0 to 6, and the same count is passed to the
            // controller as DifferentChipTypes.
            var chipSprites = new Sprite[7];
            for (int t = 0; t < chipSprites.Length; t++)
                chipSprites[t] = Art("chip_" + t);

            GameObject game = Obj("MajongGame");
            var layers = new List<GameObject>();
            for (int k = 0; k < MajongLayers.Length; k++)
            {
                GameObject layer = Obj("layer_" + k, game);
                layers.Add(layer);
                for (int i = 0; i < MajongLayers[k].Length; i++)
                {
                    int type = MajongLayers[k][i];
                    GameObject chip = Obj("chip_" + k + "_" + i, layer, type >= 0);
                    // The grid is one unit apart across and 1.4 units down, and layer k sits at z
                    // = -k. For example, cell 5 of layer 1 is at column 1, row 1, giving (-0.5, 0,
                    // -1). Cells span x from -1.5 to 1.5 and y from 1.4 to -1.4.
                    chip.transform.position = new Vector3(-1.5f + i % width, 1.4f - 1.4f * (i / width), -k);
                    // A hole still gets sprite 0 so the array is never indexed with -1; the hole
                    // chip itself starts inactive.
                    SpriteRenderer image = Add<SpriteRenderer>(chip, "sprite", chipSprites[type < 0 ? 0 : type]);
                    // At 0.9 x 1.3 the collider is slightly smaller than the 1 x 1.4 grid spacing,
                    // so colliders of neighbouring cells do not overlap.
                    Add<BoxCollider2D>(chip, "size", new Vector2(0.9f, 1.3f));
                    GameObject selection = Obj("selection", chip);
                    // The selection overlay starts with alpha 0, which makes it invisible.
                    SpriteRenderer selected = Add<SpriteRenderer>(selection, "color", new Color(1f, 1f, 1f, 0f));
                    Add<MajongChip>(chip, "ChipImage", image, "SelectionImage", selected);
                }
            }

            GameObject canvas = UI("Canvas");
            Add<Canvas>(canvas);
            GameObject fireworks = Obj("fireworks", game, false);
            Add<ParticleSystem>(fireworks);

            GameObject result = UI("level_result_panel", canvas, false);
            Add<Image>(result);
            LabelText("result_title", result, "Well done!");
            Text time = LabelText("time_text", result);
            for (int i = 1; i <= 3; i++)
                Add<Image>(UI("star_" + i, result, false));

            // Both variables are declared before MenuPanel because its lambdas capture them. They
            // read the variables only when clicked, after both have been assigned below.
            MajongController controller = null;
            InGameMenu menu = null;
            GameObject simple;
            GameObject panel = MenuPanel(game, () => controller.showInGameMenu(false), () => menu.moveToScene("RestartScene"),
                () => menu.showSimplePanel("MapScene"), out simple);
            menu = Add<InGameMenu>(panel, "child_panels", new List<GameObject> { simple });
            Press("ok_button", result, () => menu.moveToScene("MapScene"));

            controller = Add<MajongController>(game, "Layers", layers, "LayerFullWidth", width, "DifferentChipTypes", chipSprites.Length,
                "Fireworks", fireworks, "LevelResultPanel", result, "InGameMenuPanel", panel);
            MajongTimer timer = Add<MajongTimer>(game);
            Press("menu_button", canvas, () => controller.showInGameMenu(true));
            // This Press overload returns the button, which lets a persistent listener to
            // RearrangeTest be attached directly.
            Press("rearrange_button", canvas, null).onClick.AddPersistentListener((UnityAction)controller.RearrangeTest);

            // By default GetComponentsInChildren skips inactive objects, so holes are left out.
            // That leaves 14 chips: 12 on layer 0 and 2 on layer 1. The c && checks ignore chips
            // that have since been destroyed.
            MajongChip[] chips = game.GetComponentsInChildren<MajongChip>();
            Show("chips left", () => chips.Count(c => c && !c.IsCompleted).ToString());
            Show("free", () => string.Join(" ", chips.Where(c => c && !c.IsCompleted && c.IsActivated).Select(c => "chip_" + c.Type)));
            // Stars are counted by finding star_1 to star_3 by name and testing whether each is
            // active. The result line is null while the panel is hidden.
            Show("result", () => result.activeSelf ? time.text + ", stars " + Enumerable.Range(1, 3).Count(i => result.transform.Find("star_" + i).gameObject.activeSelf) : null);
            // The cast drops the fraction, so 12.9 s shows as 12 s.
            Show("menu", () => panel.activeSelf ? "open, time stopped at " + (int)timer.FullTime + " s" : "closed");
        }
    }
}
