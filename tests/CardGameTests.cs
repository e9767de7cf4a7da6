/*
 * Plays the card-matching mini game in its loaded scene. Cards are found with FindObjectsOfType,
 * paired by the sprite on their Photo child and clicked by sending OnMouseUp, and play.Run
 * advances time between clicks so that turns and matches can finish. The first test turns each
 * pair in turn and expects both cards to leave the table, then fireworks and a win title. The
 * second turns two cards with different pictures and expects them to turn back face down while
 * staying in play.
 */
using System.Linq;
using CardGame;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class CardGameTests
    {
        /// <summary>
        /// A card shows its face when the Image on its child named Photo is enabled. The sprite on
        /// that Image is also what tells two cards of a pair apart from the rest.
        /// </summary>
        static Image Photo(Card card)
        {
            return card.transform.Find("Photo").GetComponent<Image>();
        }

        [Fact]
        public void CardsDealtInPairsAreTurnedAndMatchedUntilTheGameIsWon()
        {
            using (var play = MiniGameTests.FromMap(107, "CardGameScene"))
            {
                Card[] cards = Object.FindObjectsOfType<Card>();
                // Grouping by sprite checks the deal. Six groups of exactly two means six distinct
                // pictures, each dealt twice, so twelve cards in all, and every one starts face
                // down.
                var pairs = cards.GroupBy(c => Photo(c).sprite).ToList();
                Assert.Equal(6, pairs.Count);
                Assert.All(pairs, p => Assert.Equal(2, p.Count()));
                Assert.All(cards, c => Assert.False(Photo(c).enabled));

                foreach (var pair in pairs)
                {
                    pair.First().SendMessage("OnMouseUp");
                    play.Run(0.3f);
                    Assert.True(Photo(pair.First()).enabled);
                    pair.Last().SendMessage("OnMouseUp");
                    play.Run(0.3f);
                    // Once the second card of a pair has been turned and 0.3 seconds have passed,
                    // neither card object may still be active, so a match takes both off the
                    // table.
                    Assert.False(pair.First().gameObject.activeSelf || pair.Last().gameObject.activeSelf);
                }
                Assert.True(GameObject.Find("fireworks"));
                play.Run(1f);
                Assert.Equal("All pairs found!", Play.Find<Text>("title").text);
                Play.Clean();
            }
        }

        [Fact]
        public void TwoDifferentCardsTurnBackAfterTheirTurnTime()
        {
            using (var play = MiniGameTests.FromMap(107, "CardGameScene"))
            {
                Card[] cards = Object.FindObjectsOfType<Card>();
                // b is the first card whose picture differs from a's, so clicking both makes a
                // mismatch.
                Card a = cards[0], b = cards.First(c => Photo(c).sprite != Photo(a).sprite);
                a.SendMessage("OnMouseUp");
                b.SendMessage("OnMouseUp");
                // At 0.26 seconds both faces still show, and by 0.56 seconds both are hidden
                // again. The turn-back therefore falls between these two times, and neither card
                // leaves the table.
                play.Run(0.26f);
                Assert.True(Photo(a).enabled && Photo(b).enabled);
                play.Run(0.3f);
                Assert.False(Photo(a).enabled || Photo(b).enabled);
                Assert.True(a.gameObject.activeSelf && b.gameObject.activeSelf);

                // A card that turned back can be clicked and turned again.
                a.SendMessage("OnMouseUp");
                play.Run(0.3f);
                Assert.True(Photo(a).enabled);
                Play.Clean();
            }
        }
    }
}
