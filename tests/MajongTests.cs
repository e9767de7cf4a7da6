/*
 * Tests the mahjong mini game, entered from map level 106 through MiniGameTests.FromMap, by
 * sending OnMouseUp to chips and reading their state. Chips sorts the chips by name so the same
 * chip is found in every test. FreePair picks two chips that can be taken together, and the loops
 * use it to clear the board, pressing the rearrange button whenever it finds none. Each round runs
 * 1.1 seconds so selections and rearranging finish before the next check.
 */
using System.Linq;
using Majong;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class MajongTests
    {
        static MajongChip[] Chips()
        {
            return Object.FindObjectsOfType<MajongChip>().OrderBy(c => c.name).ToArray();
        }

        static MajongChip[] FreePair(MajongChip[] chips)
        {
            // Only chips that are not completed and are activated count. The first type with more
            // than one such chip gives the pair, and null means no pair is free.
            var pair = chips.Where(c => !c.IsCompleted && c.IsActivated).GroupBy(c => c.Type).FirstOrDefault(g => g.Count() > 1);
            return pair == null ? null : pair.Take(2).ToArray();
        }

        [Fact]
        public void FreePairsAreTakenTheBoardIsRearrangedAndTheResultShowsTimeAndStars()
        {
            using (var play = MiniGameTests.FromMap(106, "MajongScene"))
            {
                MajongChip[] chips = Chips();
                MajongChip blocked = chips.First(c => c.name == "chip_0_1");
                blocked.SendMessage("OnMouseUp");
                play.Run(0.1f);
                // A blocked chip only shows a selection tint: its alpha is above 0 and its green
                // is below 0.5.
                Assert.True(blocked.SelectionImage.color.a > 0f && blocked.SelectionImage.color.g < 0.5f);

                // the top pair is the only free pair; once it is taken the free corners differ, and the board is rearranged
                MajongChip[] top = FreePair(chips);
                Assert.Equal(1, top[0].Layer);
                top[0].SendMessage("OnMouseUp");
                play.Run(0.3f);
                // The first chip of a free pair is fully selected, and the second click completes
                // both chips at once.
                Assert.True(top[0].SelectionImage.color.a > 0.9f);
                top[1].SendMessage("OnMouseUp");
                Assert.True(top[0].IsCompleted && top[1].IsCompleted);
                play.Run(0.5f);
                Assert.NotNull(FreePair(chips));

                // Each round either takes a pair or rearranges the board. The cap of 30 rounds
                // ends the loop even if the board never clears.
                for (int i = 0; i < 30 && chips.Any(c => !c.IsCompleted); i++)
                {
                    MajongChip[] pair = FreePair(chips);
                    if (pair == null)
                        MiniGameTests.Click("rearrange_button");
                    else
                    {
                        pair[0].SendMessage("OnMouseUp");
                        pair[1].SendMessage("OnMouseUp");
                    }
                    play.Run(1.1f);
                }
                GameObject result = Object.FindObjectOfType<MajongController>().LevelResultPanel;
                play.Until(() => result.activeSelf);
                float time = Object.FindObjectOfType<MajongTimer>().FullTime;
                // The time text shows whole seconds of FullTime, for example 42.7 becomes "Time:
                // 0:42".
                Assert.Equal(string.Format("Time: 0:{0:00}", (int)time), Play.Find<Text>("time_text").text);
                // A full clear earns three star_ images.
                Assert.Equal(3, result.GetComponentsInChildren<Image>().Count(s => s.name.StartsWith("star_")));
                Play.Clean();
            }
        }

        [Fact]
        public void RearrangingUnderTheKeptTopPairPairsTwoFreeChipsShownAsTheirType()
        {
            using (var play = MiniGameTests.FromMap(106, "MajongScene"))
            {
                // the player clears the lower layer around the top pair, rearranging whenever none of its free chips pair
                MajongChip[] chips = Chips(), below = chips.Where(c => c.Layer == 0).ToArray();
                // The loop stops once 4 chips are left and only takes pairs from layer 0.
                for (int i = 0; i < 30 && chips.Count(c => !c.IsCompleted) > 4; i++)
                {
                    MajongChip[] pair = FreePair(below);
                    if (pair == null)
                    {
                        MiniGameTests.Click("rearrange_button");
                        play.Run(1.1f);
                        // After each rearrangement the lower layer has a free pair again, and each
                        // chip's sprite is named after its type.
                        Assert.NotNull(FreePair(below));
                        Assert.All(chips.Where(c => !c.IsCompleted), c => Assert.Equal("chip_" + c.Type, c.ChipImage.sprite.name));
                        continue;
                    }
                    pair[0].SendMessage("OnMouseUp");
                    pair[1].SendMessage("OnMouseUp");
                    play.Run(1.1f);
                }
                Assert.Equal(4, chips.Count(c => !c.IsCompleted));
                Play.Clean();
            }
        }

        [Fact]
        public void EscapeClosesTheMenuAndTimeRunsAgain()
        {
            using (var play = MiniGameTests.FromMap(106, "MajongScene"))
            {
                MajongTimer timer = Object.FindObjectOfType<MajongTimer>();
                GameObject menu = Object.FindObjectOfType<MajongController>().InGameMenuPanel;
                // The menu stops the timer: a second of play leaves FullTime where it was.
                MiniGameTests.Click("menu_button");
                float stopped = timer.FullTime;
                play.Run(1f);
                Assert.Equal(stopped, timer.FullTime);
                Host.KeyDown(KeyCode.Escape);
                Host.Frame();
                Host.KeyUp(KeyCode.Escape);
                Host.Frame();
                // Escape closes the menu, and the timer runs again.
                Assert.False(menu.activeSelf);
                play.Run(1f);
                Assert.True(timer.FullTime > stopped);
                Play.Clean();
            }
        }

        [Fact]
        public void ABlockedChipIsNotTakenAndRearrangingMakesAFreePair()
        {
            using (var play = MiniGameTests.FromMap(106, "MajongScene"))
            {
                MajongChip[] chips = Chips();
                MajongChip blocked = chips.First(c => c.name == "chip_0_5"), free = chips.First(c => c.name == "chip_0_0");
                // chip_0_5 and chip_0_0 share a type, but chip_0_5 is blocked, so clicking both
                // completes neither.
                Assert.Equal(blocked.Type, free.Type);
                blocked.SendMessage("OnMouseUp");
                free.SendMessage("OnMouseUp");
                Assert.False(blocked.IsCompleted || free.IsCompleted);

                MiniGameTests.Click("rearrange_button");
                play.Run(0.5f);
                // Rearranging leaves chip_0_0 and chip_0_3 with the same type.
                Assert.Equal(chips.First(c => c.name == "chip_0_0").Type, chips.First(c => c.name == "chip_0_3").Type);
                Play.Clean();
            }
        }
    }
}
