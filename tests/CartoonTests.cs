/*
 * Tests the cartoon flow. It first checks CartoonController.showCartoonScene as a lookup from a
 * number and a flag to a scene name, then steps a Cartoon2 scene opened through MapTests.Open with
 * its next_button. The visible captions are read from every Text whose name starts with text.
 * Pictures advance both on a click and after enough time, and a click after the last comic leads
 * to MapScene. A click that comes while the next comic is opening is not counted.
 */
using System.Linq;
using game;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class CartoonTests
    {
        /// <summary>
        /// Captions are joined with " / " in the order FindObjectsOfType returns them, so the two
        /// lines of one picture compare as a single string.
        /// </summary>
        static string Texts() { return string.Join(" / ", Object.FindObjectsOfType<Text>().Where(t => t.name.StartsWith("text")).Select(t => t.text)); }

        [Fact]
        public void ACartoonShowsItsPicturesThenMovesOn()
        {
            // Some inputs give an empty name: 10 with true and 11 with false. The same 10 with
            // false gives Cartoon2, so the flag changes the result.
            Assert.Equal(new[] { "Cartoon1", "", "", "Cartoon2", "Cartoon8" }, new[] { CartoonController.showCartoonScene(1, true),
                CartoonController.showCartoonScene(10, true), CartoonController.showCartoonScene(11, false),
                CartoonController.showCartoonScene(10, false), CartoonController.showCartoonScene(50, false) });
            using (var play = MapTests.Open("Cartoon2"))
            {
                play.Run(0.5f);
                Assert.Equal("Cartoon 2, comic 1, picture 1: first line / Cartoon 2, comic 1, picture 1: second line", Texts());
                Play.Find<Button>("next_button").onClick.Invoke();
                play.Run(0.5f);
                Assert.Equal("cartoon2_1_2", Play.Find<CartoonScene>("comics1").comics_image.sprite.name);
                Assert.StartsWith("Cartoon 2, comic 1, picture 2", Texts());
                // Without any click, 10.5 more seconds move the cartoon from comic 1 to comic 2,
                // and the comics1 object is then gone from the scene.
                play.Run(10.5f);
                Assert.StartsWith("Cartoon 2, comic 2, picture 1", Texts());
                Assert.False(GameObject.Find("comics1"));
                Play.Find<Button>("next_button").onClick.Invoke();
                Host.Frame();
                Assert.Equal("MapScene", Play.Scene);
                Play.Clean();
            }
        }

        [Fact]
        public void AClickWhileTheNextComicOpensIsPassedOver()
        {
            using (var play = MapTests.Open("Cartoon2"))
            {
                // From picture 1, the first click shows picture 2 and the second opens comic 2.
                // The click one frame later arrives while comic 2 is opening and is passed over,
                // so picture 1 of comic 2 is still shown.
                Play.Find<Button>("next_button").onClick.Invoke();
                Play.Find<Button>("next_button").onClick.Invoke();
                Host.Frame();
                Play.Find<Button>("next_button").onClick.Invoke();
                play.Run(0.5f);
                Assert.StartsWith("Cartoon 2, comic 2, picture 1", Texts());
                Play.Clean();
            }
        }

        [Theory]
        [InlineData(0, "MapScene")]
        [InlineData(3, "Cartoon8")]
        public void ASkippedComicIsNotShown(int anhParts, string sceneAfterTwoPictures)
        {
            // The all_anh_parts value given to MapTests.Open decides the outcome. With 0, two
            // clicks end Cartoon8 and the scene becomes MapScene. With 3, the scene is still
            // Cartoon8 after the same two clicks.
            using (var play = MapTests.Open("Cartoon8", "all_anh_parts", anhParts))
            {
                Play.Find<Button>("next_button").onClick.Invoke();
                Play.Find<Button>("next_button").onClick.Invoke();
                play.Run(0.5f);
                Assert.Equal(sceneAfterTwoPictures, Play.Scene);
            }
        }
    }
}
