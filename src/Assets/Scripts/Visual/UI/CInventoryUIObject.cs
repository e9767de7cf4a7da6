/*
 * Wraps an inventory UI element through its icon, text and hg children. It keeps a count and shows
 * the element only while that count is positive.
 */
using UnityEngine;
using UnityEngine.UI;

namespace game
{
class CInventoryUIObject {
	GameObject base_image;
	Text count_text;
	Image icon_image;
	Image hg_image;
	int count;

	public CInventoryUIObject(GameObject _base_image) 
	{
		base_image = _base_image;
		icon_image = CommonIncludes.getChildGameObject(base_image, "icon").GetComponent<Image>();
		count_text = CommonIncludes.getChildGameObject(base_image, "text").GetComponent<Text>();
		hg_image = CommonIncludes.getChildGameObject(base_image, "hg").GetComponent<Image>();
		// Starts with a count of 0, no icon and hidden.
		count = 0;
		setIconSprite(null);
		base_image.SetActive(false);
	}

	public void changeCount(int @add) 
	{
		count += @add;
        // The count never goes below 0. Reaching 0 hides the element and clears the icon, so
        // getIconSprite returns null for an empty slot.
        if (count <= 0)
        {
            count = 0;
            base_image.SetActive(false);
            setIconSprite(null);
        }
        else
        {
            if (count > 100) // костыль, если выводятся мемы (да, это костыль)
                count_text.text = ((count / 1001) + 1).ToString();
            else
                count_text.text = count.ToString();
            // show base
            if (add > 0)
                base_image.SetActive(true);
        }
	}

	public Sprite getIconSprite()
	{
		return icon_image.sprite;
	}

	public void setIconSprite(Sprite _sprite) 
	{
		icon_image.sprite = _sprite;
	}
}
}
