/*
 * Forwards pointer down, up, enter and exit to UnityEvents set in the Inspector, with an optional
 * click sound on release and hover sound on enter. Each sound plays only when its clip is
 * assigned.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace game
{
    public class SimpleButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
    {
        public AudioClip click_sound;
        public AudioClip hit_sound;

        public UnityEvent down_events;
        public UnityEvent up_events;
        public UnityEvent enter_events;
        public UnityEvent exit_events;

        public void OnPointerDown(PointerEventData eventData)
        {
            down_events.Invoke();
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            up_events.Invoke();
            // Unity object truth test: false when no clip is assigned.
            if (click_sound)
            {
                CSoundManager.buttonClick(click_sound);
            }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            enter_events.Invoke();
            if (hit_sound)
            {
                CSoundManager.buttonHit(hit_sound);
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            exit_events.Invoke();
        }
    }
}
