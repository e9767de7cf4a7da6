using UnityEngine;
using UnityEngine.UI;

namespace game
{
    /// <summary>
    /// Holds and shows image and text count for inventory sells
    /// </summary>
    public class InventoryObject : MonoBehaviour
    {
        public Text count_text = null;

        public Image icon_image = null;

        public Image hg_image = null;

        public Button button = null;

        public Image button_image = null;

        int count = 0;

        SimpleDelegate click_delegate = null;

        // Show with sprite and start count. To add more use updateCount call
        public void show(Sprite _sprite, int _count)
        {
            icon_image.sprite = _sprite;

            updateCount(_count);

            gameObject.SetActive(true);

            // Disable interaction until special code turn it on
            GetComponent<UnityEngine.EventSystems.EventTrigger>().enabled = false;

            SimpleDelegate del = InventoryEvents.getDelegate(_sprite);
            if (del != null)
                setClickDelegate(del);
        }

        // Increase and decrease count. If finally count == 0 - remove
        public bool updateCount(int _add)
        {
            count += _add;

            if (count <= 0)
            {
                count = 0;
                resetImages();
                gameObject.SetActive(false);
                return true;
            }

            if (count > 100)
                count_text.text = (count / 1001 + 1).ToString();
            else
                count_text.text = count.ToString();

            return false;
        }

        // Remove gfx data
        void resetImages()
        {
            icon_image.sprite = null;
            button.enabled = false;
            button_image.enabled = false;
            click_delegate = null;
        }

        public bool hasDelegate()
        {
            return click_delegate != null;
        }

        // It is need for some of objects, because some of them does not active in all levels
        public void setClickDelegate(SimpleDelegate _delegate)
        {
            if (count <= 0 || !this.gameObject.activeSelf) // set actions only for actual objects
                return;

            button.enabled = true;
            button_image.enabled = true;

            click_delegate = _delegate;
            GetComponent<UnityEngine.EventSystems.EventTrigger>().enabled = true;
            GetComponent<ButtonBubble>().enabled = true;
        }

        public void onClick()
        {
            if (count <= 0 || click_delegate == null)
                return;
            click_delegate();
            CUIinventory.ChangeInventoryObject(icon_image.sprite, -1);
        }
    }
}
