/*
 * Memory-game card that flips between closed and open by interpolating its rotation from 0 to 180
 * degrees about y. A click reports the card to its CardGameController, which can later call Hide
 * to flip it back or Off to remove it. SetCard must run first, since it binds the controller and
 * the image references.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace CardGame
{
    public class Card : MonoBehaviour
    {
        
        static Quaternion Open = Quaternion.Euler(0, 180, 0);
        static Quaternion Close = Quaternion.Euler(0, 0, 0);

        public float RotationSpeed;
        [SerializeField]
        private Sprite OpenFront, CloseFront;
        private Sprite CardSprite;

        public UnityEvent ClickEffect;

        private float curentAngleT = 0;
        private bool isOpen;
        private Image CardImage,CardFront;
        private CardGameController controller;
        private bool click_enable= true;

        /// <summary>
        /// Cards match when they hold the same sprite reference.
        /// </summary>
        public static bool isSpriteEqual(Card a,Card b)
        {
            return a.CardSprite == b.CardSprite;
        }

        public void SetCard(CardGameController _controller, Sprite sprite)
        {
            controller = _controller;
            CardSprite = sprite;
            CardFront = GetComponent<Image>();
            CardImage = transform.Find("Photo").GetComponent<Image>();
            CardImage.sprite = CardSprite;
            transform.rotation = Close;
            curentAngleT = 0;
            CardImage.enabled = false;
            click_enable = true;
        }

        public void OnMouseUp()
        {
            if (!click_enable)
                return;
            ClickEffect.Invoke();
            click_enable = false;
            // timeOut is the number of seconds a full flip takes: RotationSpeed 2 gives 0.5.
            float timeOut = 1.0f / RotationSpeed;
            controller.ClickOn(this, timeOut);
            isOpen = true;
        }

        private void Update()
        {
            // Stays idle once fully open or fully closed.
            if ((isOpen && curentAngleT >= 1.0f) || (!isOpen && curentAngleT <= 0))
                return;
            curentAngleT += Time.deltaTime * RotationSpeed * (isOpen ? 1 : -1);
            if (curentAngleT < 0)
                curentAngleT = 0;
            if (curentAngleT > 1)
                curentAngleT = 1;
            transform.rotation = Quaternion.Lerp(Close, Open, curentAngleT);
            // The photo and the open face appear past the halfway point, when the card turns
            // edge-on at 90 degrees.
            CardImage.enabled = curentAngleT > 0.5f;
            CardFront.sprite = (CardImage.enabled) ? OpenFront : CloseFront;

        }

        internal bool IsSprite(Sprite sprite)
        {
            return sprite == CardSprite;
        }

        internal void Hide()
        {
            isOpen = false;
            // Clicks are enabled again at once, while the card is still turning back.
            click_enable = true;
        }

        internal void Off()
        {
            click_enable = false;
            gameObject.SetActive(false);
        }
    }
}
