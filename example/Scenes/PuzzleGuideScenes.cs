/*
 * Builds the puzzle and guide scenes, each on a 1920 by 1080 canvas whose objects are named and
 * then handed to the game's PuzzleScene or GuideScene component as named values. Each scene also
 * registers a per-frame callback that prints a one-line summary of what the player sees. The
 * callback prints only when that summary differs from the last one printed. Once the scene's
 * objects are destroyed, the callback returns without doing anything.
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
        // The puzzle: the whole picture under a cover piece for each level that holds a piece, named by its profile key.
        [Scene("PuzzleScene")]
        static void PuzzleScene()
        {
            GameObject canvas = MapUI("Canvas", null, 0f, 0f, 1920f, 1080f);
            Add<Canvas>(canvas);
            MapText("title", canvas, "%puzzle_title%");
            BackButton(canvas);
            Add<Image>(MapUI("puzzle_picture", canvas, 0f, 0f, 1500f, 844f), "sprite", MapSprite("puzzle_picture", 16, 9));
            GameObject holder = MapUI("parts_holder", canvas, 0f, 0f, 1500f, 844f);
            var covers = new List<GameObject>();
            for (int i = 0; i < PuzzleLevels.Length; i++)
            {
                // Five covers per row, each 300 by 422: i = 0 sits at (-600, 211), i = 4 at (600,
                // 211) and i = 5 wraps to (-600, -211). The name uses the level number from
                // PuzzleLevels, while the sprite uses the index plus one.
                GameObject cover = MapUI("puzzle_part" + PuzzleLevels[i], holder, -600f + i % 5 * 300f, 211f - i / 5 * 422f, 300f, 422f);
                Add<Image>(cover, "sprite", MapSprite("puzzle_cover" + (i + 1)));
                covers.Add(cover);
            }
            Add<PuzzleScene>(canvas, "parts_holder", holder);

            string shown = null;
            OnFrame(() =>
            {
                // A destroyed Unity object compares false, so this guard stops the callback from
                // touching a scene that has been unloaded.
                if (!holder)
                    return;
                // A cover that is no longer active counts as a found piece, and its level-bearing
                // name is listed.
                string[] found = covers.Where(c => !c.activeSelf).Select(c => c.name).ToArray();
                string now = "  puzzle: " + found.Length + " of " + covers.Count + " pieces found" + (found.Length > 0 ? ": " + string.Join(", ", found) : "");
                // Remembering the last line keeps the same summary from printing on every frame.
                if (now != shown)
                    Console.WriteLine(shown = now);
            });
        }

        // The guide: a button for each level (GuideScene copies the template), the level's tasks, advice, hint,
        // strategy and picture, with the tasks read from the LevelsTasks text asset.
        [Scene("GuideScene")]
        static void GuideScene()
        {
            GameObject canvas = MapUI("Canvas", null, 0f, 0f, 1920f, 1080f);
            Add<Canvas>(canvas);
            MapText("title", canvas, "%guide_title%");
            BackButton(canvas);
            GameObject holder = MapUI("buttons_holder", canvas, -700f, 0f, 400f, 1000f);
            GameObject template = MapUI("level_button", holder, 0f, 0f, 80f, 60f);
            Add<Image>(template);
            Add<Button>(template);
            MapText("Text", template, "1");
            GameObject page = UI("page", canvas);
            Text level = MapText("level_text", page), tasks = MapText("tasks_text", page), advice = MapText("advice_text", page),
                hint = MapText("hint_text", page), strategy = MapText("strategy_text", page);
            Slider slider = Add<Slider>(UI("scrollbar", page));
            Image picture = Add<Image>(MapUI("level_image", page, 300f, 200f, 640f, 360f));
            Add<GuideScene>(canvas, "buttons_holder", holder, "level_text", level, "tasks_text", tasks, "advice_text", advice,
                "hint_text", hint, "strategy_text", strategy, "slider", slider, "level_image", picture,
                "LevelsTasksXML", Resources.Load<TextAsset>("LevelsTasks"));

            string shown = null;
            OnFrame(() =>
            {
                if (!level)
                    return;
                foreach (Transform b in holder.transform) // named by their numbers, so that the player tells them apart
                    if (b.name == "level_button(Clone)")
                        b.gameObject.name = "level_button" + b.GetComponentInChildren<Text>().text;
                // Newlines are replaced so that each summary stays on a single console line.
                string now = "  guide: " + level.text + " | " + (tasks.text ?? "").Replace("\n", "; ") + " | " + advice.text + " | "
                    + hint.text + " | " + strategy.text.Replace("\n", " ") + " | picture " + (picture.sprite != null ? picture.sprite.name : "none");
                // Nothing is printed while the level text is empty, so output starts only once a
                // level's page has been filled.
                if (level.text != "" && now != shown)
                    Console.WriteLine(shown = now);
            });
        }
    }
}
