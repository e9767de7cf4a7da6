/*
 * Runs the logo scene from the start and tells its logos apart by the width of the sprite's
 * texture, checking that the logos come in order, that the scene then moves to the main menu, and
 * that Space skips only the first logo.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class LogoSceneTests
    {
        [Fact]
        public void ShowsEachLogoThenMovesToTheMainMenu()
        {
            using (var play = new Play())
            {
                Image logo = Play.Find<Image>("logo");
                var shown = new List<int>();
                play.Until(() =>
                {
                    // A width is recorded only when it differs from the last one, so each logo
                    // adds one entry however many frames it stays up. The test relies on Unity's
                    // bool conversion of logo being false once the Image is destroyed.
                    if (logo && logo.sprite != null && (shown.Count == 0 || shown[shown.Count - 1] != logo.sprite.texture.width))
                        shown.Add(logo.sprite.texture.width);
                    return Play.Scene == "MainMenuScene";
                });
                // Two logos, 64 wide and then 32 wide.
                Assert.Equal(new[] { 64, 32 }, shown);
                Play.Clean();
            }
        }

        [Fact]
        public void AKeySkipsOnlyASkippableLogo()
        {
            using (var play = new Play())
            {
                Image logo = Play.Find<Image>("logo");
                play.Run(0.5f);
                // Half a second in, Space replaces the 64-wide logo with the 32-wide one at once.
                Host.KeyDown(KeyCode.Space);
                Host.Frame();
                Host.KeyUp(KeyCode.Space);
                Assert.Equal(32, logo.sprite.texture.width);
                play.Run(0.5f);
                Host.KeyDown(KeyCode.Space);
                Host.Frame();
                // Space pressed on the second logo changes nothing: the scene and the logo stay as
                // they are.
                Assert.Equal("LogoScene", Play.Scene);
                Assert.Equal(32, logo.sprite.texture.width);
            }
        }
    }
}
