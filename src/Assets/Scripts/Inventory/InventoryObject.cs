/*
 * One inventory slot that shows an icon and a count. updateCount reports whether the count rose.
 * On the first rise it moves the slot to the end of its parent and adds an EventDelegate, which
 * hasDelegate later detects.
 */
using UnityEngine;
using UnityEngine.UI;

public class InventoryObject : MonoBehaviour {		
    public Image icon_image;

    public Text count_text;

    void OnEnable()
	{
	}

	void Start () {
        icon_image.preserveAspect = true;
	}

    public bool hasDelegate()
    {
        return GetComponent<EventDelegate>() != null;
    }

    public bool updateCount(int new_count)
    {
        gameObject.SetActive(true);
        var prev_count = 0;
        // The previous count is parsed from the label; text that is not a number counts as 0.
        int.TryParse(count_text.text, out prev_count);

        var res = false;
        
        // An equal or lower count returns false and leaves the sibling order as it is.
        if (prev_count < new_count) { 
            res = true;
            if (hasDelegate() == false) { // не имеет Drag&Drop
                gameObject.transform.SetAsLastSibling();
                gameObject.AddComponent<EventDelegate>(); // не используется, как триггер
            }
        }

        count_text.text = new_count.ToString();
        return res;
    }

    public void show(Sprite _sprite, int _count)
    {
        icon_image.sprite = _sprite;
        updateCount(_count);
    }

}
