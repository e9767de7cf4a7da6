using System.Collections.Generic;
using UnityEngine;
using game;

namespace CardGame
{
    public class CardGameController : MonoBehaviour
    {
        public List<Sprite> CardSprites;
        public GameObject Fireworks;
        public GameObject LevelResultPanel;
        public GameObject InGameMenuPanel;

        private Card[] cards;
        private Card openCard;
        private int pairsLeft;
        private bool isFinished;

        void Start()
        {
            cards = GetComponentsInChildren<Card>(true);
            DealCards();
        }

        // Each sprite goes to two cards, the cards get them in random order
        private void DealCards()
        {
            // A sprite is reused when there are fewer sprites than pairs. For example, 7 cards and
            // 2 sprites give A A B B A A, and the seventh card is switched off.
            List<Sprite> deck = new List<Sprite>();
            pairsLeft = cards.Length / 2;
            for (int i = 0; i < pairsLeft; i++)
            {
                deck.Add(CardSprites[i % CardSprites.Count]);
                deck.Add(CardSprites[i % CardSprites.Count]);
            }
            foreach (Card card in cards)
            {
                if (deck.Count == 0)
                {
                    card.Off();
                    continue;
                }
                int index = Random.Range(0, deck.Count);
                card.SetCard(this, deck[index]);
                deck.RemoveAt(index);
            }
        }

        // A card was turned; timeOut is the time it takes to turn
        public void ClickOn(Card card, float timeOut)
        {
            // The first card of a pair is only remembered. The second decides match or hide after
            // timeOut, so the turn can finish.
            if (openCard == null)
            {
                openCard = card;
                return;
            }

            Card first = openCard;
            openCard = null;
            if (Card.isSpriteEqual(first, card))
            {
                // Counted at once, so FinishGame runs before the last pair is switched off.
                pairsLeft--;
                StartCoroutine(CommonIncludes.doAfterSeconds(timeOut, () =>
                {
                    first.Off();
                    card.Off();
                }));
                if (pairsLeft <= 0)
                    FinishGame();
            }
            else
            {
                StartCoroutine(CommonIncludes.doAfterSeconds(timeOut, () =>
                {
                    first.Hide();
                    card.Hide();
                }));
            }
        }

        private void FinishGame()
        {
            isFinished = true;
            Fireworks.SetActive(true);
            StartCoroutine(CommonIncludes.doAfterSeconds(1f, () => LevelResultPanel.SetActive(true)));
        }

        public void showInGameMenu(bool b)
        {
            // After the end the menu stays closed and time is not paused over the result panel.
            if (isFinished)
                return;
            InGameMenuPanel.SetActive(b);
            CSoundManager.SetAllSoundPause(b);
            Time.timeScale = b ? 0 : 1;
        }
    }
}
