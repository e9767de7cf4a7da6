using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>Acts as the player for `--press "step,step,..."`: one step each half second (of frames, paused or not), as soon as
    /// its object is on screen. A step is the name of a button or toggle to press, name=value to set a slider,
    /// name:text to type text into an input field (what was there is erased first), key:Name to press a key, click
    /// for a left click on the screen (not on an object), the name of an object of a level to click it (left;
    /// name:right for the right button), or wait:seconds.</summary>
    public static class Player
    {
        static readonly Queue<string> steps = new Queue<string>();
        static float next, clock;
        static KeyCode held = KeyCode.None;

        public static void Plan(string list)
        {
            foreach (string s in list.Split(','))
                if (s.Trim().Length > 0)
                    steps.Enqueue(s.Trim());
        }

        public static void Step()
        {
            if (held != KeyCode.None)
            {
                Host.KeyUp(held);
                held = KeyCode.None;
            }
            clock += Time.unscaledDeltaTime;
            if (steps.Count == 0 || clock < next || !TryDo(steps.Peek()))
                return;
            Console.WriteLine("  player: " + steps.Dequeue());
            next = clock + 0.5f;
        }

        // Like Unity's event system, what a handler throws is logged and the game goes on.
        static bool TryDo(string step)
        {
            try
            {
                return Do(step);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return true;
            }
        }

        static bool Do(string step)
        {
            int colon = step.IndexOf(':'), equals = step.IndexOf('=');
            if (step == "click")
            {
                Host.MouseButton(0, true);
                Host.MouseButton(0, false);
                return true;
            }
            if (step.StartsWith("wait:"))
            {
                next = Time.time + float.Parse(step.Substring(5), CultureInfo.InvariantCulture);
                steps.Dequeue();
                return false;
            }
            if (step.StartsWith("key:"))
            {
                held = (KeyCode)Enum.Parse(typeof(KeyCode), step.Substring(4));
                Host.KeyDown(held);
                return true;
            }
            GameObject go = GameObject.Find(colon > 0 ? step.Substring(0, colon) : equals > 0 ? step.Substring(0, equals) : step);
            if (go == null)
                return false;
            if (go.GetComponent<Collider2D>() != null && go.GetComponent<Button>() == null)
            {
                go.SendMessage("OnMouseEnter", SendMessageOptions.DontRequireReceiver);
                if (step.EndsWith(":right"))
                {
                    Host.MouseButton(1, true);
                    Host.Frame();
                    Host.MouseButton(1, false);
                    go.SendMessage("OnMouseOver", SendMessageOptions.DontRequireReceiver);
                }
                else
                    go.SendMessage("OnMouseUp", SendMessageOptions.DontRequireReceiver);
                go.SendMessage("OnMouseExit", SendMessageOptions.DontRequireReceiver);
            }
            else if (colon > 0)
            {
                InputField field = go.GetComponent<InputField>();
                field.text = "";
                foreach (char c in step.Substring(colon + 1))
                    field.Type(c);
            }
            else if (equals > 0)
                go.GetComponent<Slider>().value = float.Parse(step.Substring(equals + 1), CultureInfo.InvariantCulture);
            else if (go.GetComponent<Toggle>() != null)
                go.GetComponent<Toggle>().isOn = !go.GetComponent<Toggle>().isOn;
            else if (go.GetComponent<Button>().interactable)
            {
                foreach (UnityEngine.EventSystems.IPointerEnterHandler h in go.GetComponents<UnityEngine.EventSystems.IPointerEnterHandler>())
                    h.OnPointerEnter(null); // the pointer comes over the button to press it
                go.GetComponent<Button>().onClick.Invoke();
            }
            else
                return false;
            return true;
        }
    }
}
