/*
 * Checks the scenes reached from the main menu: the puzzle, the guide, and the extras that preview
 * and copy a melody and a wallpaper. Each test opens its scene through MapTests.Open, so a fresh
 * program and profile come first. Play.Clean at the end fails on any logged error.
 */
using System;
using System.IO;
using System.Linq;
using game;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class PuzzleGuideExtrasTests
    {
        [Fact]
        public void ThePuzzleShowsTheFoundPieces()
        {
            using (MapTests.Open("PuzzleScene", "puzzle_attention", 1, "puzzle_part1", 1, "puzzle_part28", 1))
            {
                Assert.Equal(new[] { "puzzle_part8", "puzzle_part13", "puzzle_part18", "puzzle_part23", "puzzle_part33", "puzzle_part38", "puzzle_part43", "puzzle_part48" },
                    GameObject.Find("parts_holder").GetComponentsInChildren<Image>().Select(i => i.name));
                // Opening the puzzle clears puzzle_attention, which was stored as 1 beforehand.
                Assert.Equal(0, CProfileManager.getProperty("puzzle_attention"));
                Play.Clean();
            }
        }

        [Theory]
        [InlineData("PuzzleScene"), InlineData("GuideScene"), InlineData("SaveSoundScene"), InlineData("SaveWallpaperScene")]
        public void TheBackButtonLeadsToTheMainMenu(string scene)
        {
            using (var play = MapTests.Open(scene))
            {
                Play.Find<Button>("back_button").onClick.Invoke();
                // The one-second limit makes a slow scene change fail the test.
                play.Until(() => Play.Scene == "MainMenuScene", 1f);
                Play.Clean();
            }
        }

        [Fact]
        public void TheGuideShowsALevelsAdvice()
        {
            using (MapTests.Open("GuideScene"))
            {
                Button[] buttons = GameObject.Find("buttons_holder").GetComponentsInChildren<Button>();
                Assert.Equal(65, buttons.Length);
                // Buttons are indexed from zero, so buttons[11] opens the page of level 12.
                buttons[11].onClick.Invoke();
                Assert.Equal(new[] { "Level 12", "Repair 4 houses\nCollect 300 gold\nDrive away 2 enemies", "Advice for level 12", "Hint for level 12",
                    "1. First step of the strategy for level 12\n2. Second step of the strategy for level 12" },
                    GameObject.Find("page").GetComponentsInChildren<Text>().Select(t => t.text));
                Assert.Equal("guide12", Play.Find<Image>("level_image").sprite.name);
                Play.Clean();
            }
        }

        [Fact]
        public void ExtrasPlayAMelodyAndCopyAMelodyAndAWallpaper()
        {
            // Both targets sit in the user's Music and Pictures folders. They are deleted before
            // the run so the existence checks show the scenes wrote them, and deleted again at the
            // end.
            string music = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyMusic), "NewYankee5_OST", "Map theme.mp3");
            string picture = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures), "NewYankee5_Wallpapers", "wallpaper2(1280x1024).jpg");
            Array.ForEach(new[] { music, picture }, f => { if (File.Exists(f)) File.Delete(f); });
            using (MapTests.Open("SaveSoundScene"))
            {
                Assert.Equal(new[] { "Main menu theme", "Map theme", "Cartoon theme", "Level theme 1", "Level theme 2" },
                    UnityEngine.Object.FindObjectsOfType<Text>().Where(t => t.name == "sound_name").Select(t => t.text));
                // The row named 1 is expected to hold the map theme, whose preview clip is OST_map
                // and whose saved copy is Map theme.mp3.
                GameObject row = GameObject.Find("1");
                row.getChildGameObject("play").GetComponent<Button>().onClick.Invoke();
                AudioSource preview = Play.Find<SaveSoundScene>().GetComponent<AudioSource>();
                Assert.True(preview.isPlaying && preview.clip.name == "OST_map");
                row.getChildGameObject("save").GetComponent<Button>().onClick.Invoke();
                Assert.True(File.Exists(music));
                Play.Clean();
            }
            using (MapTests.Open("SaveWallpaperScene"))
            {
                Play.Find<Button>("wallpaper2").onClick.Invoke();
                Assert.Equal(16, Play.Find<Image>("picture").sprite.texture.width);
                // Choosing the 1280x1024 size writes the file at once, with no further button.
                Play.Find<Toggle>("(1280x1024)").isOn = true;
                Assert.True(File.Exists(picture));
                // Setting the desktop wallpaper throws DllNotFoundException here, and Play.Clean's
                // filter leaves that exception type out of its failures.
                Assert.Throws<DllNotFoundException>(() => Play.Find<Button>("set_wallpaper").onClick.Invoke());
                Play.Clean();
            }
            Array.ForEach(new[] { music, picture }, File.Delete);
        }
    }
}
