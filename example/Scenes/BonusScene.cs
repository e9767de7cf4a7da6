using System.Collections.Generic;
using System.Linq;
using game;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static partial class Scenes
    {
        // The bonus choice: the title and a button for each bonus (bonus{N}_button, in the order of BonusScene.bonuses)
        // with its text; BonusScene wires them and greys out the bonuses taken.
        [Scene("BonusScene")]
        static void BonusScene()
        {
            GameObject canvas = MapUI("Canvas", null, 0f, 0f, 1920f, 1080f);
            Add<Canvas>(canvas);
            MapText("title", canvas, "%bonus_title%");
            var buttons = new List<Button>();
            List<int> bonuses = game.BonusScene.bonuses;
            for (int i = 0; i < bonuses.Count; i++)
            {
                GameObject go = MapUI("bonus" + bonuses[i] + "_button", canvas, i < 13 ? -460f : 460f, 420f - i % 13 * 70f, 880f, 60f);
                Add<Image>(go);
                MapText("Text", go, "%bonus" + bonuses[i] + "%");
                buttons.Add(Add<Button>(go));
            }
            Add<BonusScene>(canvas, "bonus_buttons", buttons);
            Show("bonuses", () =>
            {
                if (!canvas)
                    return null;
                string[] taken = buttons.Where(b => !b.interactable).Select(b => b.name).ToArray();
                return (bonuses.Count - taken.Length) + " to choose" + (taken.Length > 0 ? "; taken: " + string.Join(", ", taken) : "");
            });
        }
    }
}
