/*
 * Shows the subscenes of one cartoon panel in order. Each showNextSubscene call schedules its
 * steps through coroutines timed by the controller's hide_timer: a brightness fade and sprite swap
 * when the image changes, the new subscene's speech bubbles, and its localized lines in the
 * controller's shared text slots.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace game
{
    /// <summary>
    /// управляет представлением мультика
    /// </summary>
    public class CartoonScene : MonoBehaviour
    {
        public string profile_property;
        public Image comics_image;
        public List<CartoonSubscene> subscenes;
        int current_subscene = 0;
        public CartoonController controller { get; set; }

        public bool showNextSubscene()
        {
            // Returning false tells CartoonController this scene is finished.
            if (current_subscene >= subscenes.Count)
            {
                return false;
            }
            // Cancels callbacks still pending from the previous step so they cannot overwrite the
            // new one.
            StopAllCoroutines();
            var _current = current_subscene;
            if (_current > 0)
            {
                // A subscene without an image keeps the current picture and bubbles; only the
                // texts change.
                if (subscenes[_current].img != null)
                {
                    subscenes[current_subscene - 1].bubbles.ForEach(b => b.SetActive(false));
                    if (subscenes[_current].img != comics_image.sprite)
                    {
                        StartCoroutine(CommonIncludes.universalPingPongLerp(1f, 0f, controller.hide_timer, true, (v) => comics_image.color = new Color(v, v, v)));
                        StartCoroutine(CommonIncludes.doAfterSeconds(controller.hide_timer, () =>
                        {
                            comics_image.sprite = subscenes[_current].img;
                        }));
                    }
                    StartCoroutine(CommonIncludes.doAfterSeconds(controller.hide_timer * 2f, () =>
                    {
                        subscenes[_current].bubbles.ForEach(b => b.SetActive(true));
                    }));
                }
            }
            StartCoroutine(CommonIncludes.doAfterSeconds(controller.hide_timer, () =>
            {
                for (int a = 0; a < controller.texts.Count; a++)
                {
                    // Slots beyond this subscene's string count are cleared and hidden.
                    if (a < subscenes[_current].strings.Count)
                    {
                        controller.texts[a].text = TextReplaceController.getTextByKey(subscenes[_current].strings[a]);
                        controller.texts[a].gameObject.SetActive(true);
                    }
                    else
                    {
                        controller.texts[a].text = string.Empty;
                        controller.texts[a].gameObject.SetActive(false);
                    }
                }
            }));
            // The first subscene does not assign a sprite; comics_image keeps the one it has and
            // fades in from black.
            if (current_subscene == 0)
            {
                reshow(0);
            }
            current_subscene++;
            return true;
        }

        public void hide()
        {
        }

        void reshow(int subnum)
        {
            subscenes[subnum].bubbles.ForEach(b => b.SetActive(false));
            // Brightness goes from 0 to 1 over hide_timer, and the bubbles appear once that time
            // has passed.
            StartCoroutine(CommonIncludes.universalTimeLerp(0f, 1f, controller.hide_timer, (v) => comics_image.color = new Color(v, v, v)));
            StartCoroutine(CommonIncludes.doAfterSeconds(controller.hide_timer, () =>
            {
                subscenes[subnum].bubbles.ForEach(b => b.SetActive(true));
            }));
        }
    }
}
