// A stand-in for the Unity engine (not Unity itself): the UI components as the data they hold. Setting a toggle,
// slider or input field raises its event as Unity does; the host presses a button by invoking onClick.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public interface ICanvasElement { }

    public abstract class Graphic : UIBehaviour, ICanvasElement
    {
        public Color color = Color.white;

        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
        [SerializeField] float m_FillAmount = 1f;
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
        public bool preserveAspect;
    }

    public class Text : MaskableGraphic
    {
        public string text = "";
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        public ToggleEvent onValueChanged = new ToggleEvent();
        [SerializeField] bool m_IsOn;

        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value)
                    return;
                m_IsOn = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        public SliderEvent onValueChanged = new SliderEvent();
        /// <summary>
        /// Unity re-clamps value when minValue or maxValue is set; these are plain fields here, so
        /// value is never re-clamped when the range changes.
        /// </summary>
        public float minValue;
        public float maxValue = 1f;
        [SerializeField] float m_Value;

        public float value
        {
            get { return m_Value; }
            set
            {
                // Unlike Unity's Slider, there is no wholeNumbers rounding here, only the clamp.
                float v = Mathf.Clamp(value, minValue, maxValue);
                if (m_Value == v)
                    return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class InputField : Selectable
    {
        public delegate char OnValidateInput(string text, int charIndex, char addedChar);

        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public OnValidateInput onValidateInput;
        [SerializeField] string m_Text = "";

        public string text
        {
            get { return m_Text; }
            set
            {
                string v = value ?? "";
                if (m_Text == v)
                    return;
                m_Text = v;
                onValueChanged.Invoke(v);
            }
        }

        // The keyboard focus; nothing here reads it.
        public void ActivateInputField() { }

        /// <summary>Not Unity: a key typed by the player, passed through onValidateInput as Unity does.</summary>
        public void Type(char c)
        {
            if (onValidateInput != null)
                c = onValidateInput(m_Text, m_Text.Length, c);
            if (c != '\0')
                text = m_Text + c;
        }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }

    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public abstract class AbstractEventData { }
    public class BaseEventData : AbstractEventData { }

    public class PointerEventData : BaseEventData { }

    public enum EventTriggerType { PointerEnter = 0, PointerExit = 1, PointerDown = 2, PointerUp = 3, PointerClick = 4 }

    /// <summary>The pointer's enter and exit passed to the entries a scene wires (the events the game's scenes use).</summary>
    public class EventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [Serializable]
        public class TriggerEvent : UnityEvent<BaseEventData> { }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        [SerializeField] System.Collections.Generic.List<Entry> m_Delegates = new System.Collections.Generic.List<Entry>();

        public System.Collections.Generic.List<Entry> triggers { get { return m_Delegates; } set { m_Delegates = value; } }

        void Execute(EventTriggerType id, BaseEventData eventData)
        {
            foreach (Entry e in m_Delegates)
                if (e.eventID == id && e.callback != null)
                    e.callback.Invoke(eventData);
        }

        public virtual void OnPointerEnter(PointerEventData eventData) { Execute(EventTriggerType.PointerEnter, eventData); }
        public virtual void OnPointerExit(PointerEventData eventData) { Execute(EventTriggerType.PointerExit, eventData); }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        static Scene active = new Scene { name = "", buildIndex = -1 };
        static readonly System.Collections.Generic.List<string> indices = new System.Collections.Generic.List<string>();

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() { return active; }

        // Like Unity, the load happens at the end of the frame.
        public static void LoadScene(string sceneName) { Engine.pendingScene = sceneName; }

        internal static void Reset() { active = new Scene { name = "", buildIndex = -1 }; }

        internal static void Load(string sceneName)
        {
            bool first = active.buildIndex < 0;
            Engine.DestroyScene();
            if (!indices.Contains(sceneName))
                indices.Add(sceneName);
            // buildIndex is the order in which scenes were first loaded here, not the scene's
            // place in Unity's build settings.
            active = new Scene { name = sceneName, buildIndex = indices.IndexOf(sceneName) };
            Engine.loading++;
            try
            {
                if (sceneLoaded != null)
                    sceneLoaded(active, LoadSceneMode.Single);
            }
            finally
            {
                Engine.loading--;
            }
            Engine.WakeAll();
            if (!first)
                Engine.SendToAll("OnLevelWasLoaded", active.buildIndex);
        }
    }
}
