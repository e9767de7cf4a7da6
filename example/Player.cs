using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example
{
    /// <summary>Acts as the player for `--press "step,step,..."`: one step each half second (of frames, paused or not), as soon as
    /// its object is on screen (it was there the frame before; nothing in a scene's first frame). A step is the name of
    /// a button or toggle to press, name=value to set a slider, name:text to type text into an input field (what was
    /// there is erased first), key:Name to press a key, click for a left click on the screen (not on an object),
    /// clicks:N for N such clicks one a frame, the name of an object of a level to click it (left; name:right for the
    /// right button, on a button too), hover:name to move the pointer onto an object, mouse:X Y to move the mouse to a screen point,
    /// hold:seconds to hold the left button, or wait:seconds. The pointer stays on the object of the last step until
    /// another step moves it.</summary>
    public static class Player
    {
        static readonly Queue<string> steps = new Queue<string>();
        static float next, clock;
        static KeyCode held = KeyCode.None;
        static GameObject seen, pointed; // the step's object the frame before; the object under the pointer
        static bool loaded, holding;
        static int clicks;

        public static void Plan(string list)
        {
            SceneManager.sceneLoaded += (scene, mode) => loaded = true;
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
            if (holding && clock >= next)
                Host.MouseButton(0, holding = false);
            else if (clicks > 0)
            {
                clicks--;
                Click();
            }
            else if (!loaded && !holding && steps.Count > 0 && clock >= next && TryDo(steps.Peek()))
            {
                Console.WriteLine("  player: " + steps.Dequeue());
                next = clock + 0.5f;
                seen = null;
            }
            loaded = false;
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
            if (step == "click" || step.StartsWith("clicks:"))
            {
                Point(null);
                Click();
                clicks = step == "click" ? 0 : int.Parse(step.Substring(7)) - 1;
                return true;
            }
            if (step.StartsWith("mouse:"))
            {
                string[] xy = step.Substring(6).Split(' ');
                Point(null);
                Host.MousePosition(new Vector3(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture)));
                return true;
            }
            if (step.StartsWith("wait:") || step.StartsWith("hold:"))
            {
                next = clock + float.Parse(step.Substring(5), CultureInfo.InvariantCulture);
                Host.MouseButton(0, holding = step[0] == 'h');
                steps.Dequeue();
                return false;
            }
            if (step.StartsWith("key:"))
            {
                held = (KeyCode)Enum.Parse(typeof(KeyCode), step.Substring(4));
                Host.KeyDown(held);
                return true;
            }
            bool hover = step.StartsWith("hover:");
            GameObject go = GameObject.Find(hover ? step.Substring(6) : colon > 0 ? step.Substring(0, colon) : equals > 0 ? step.Substring(0, equals) : step);
            if (go == null || go != seen)
            {
                seen = go;
                return false;
            }
            Collider2D flat = go.GetComponent<Collider2D>();
            Collider solid = go.GetComponent<Collider>();
            bool collider = (flat != null && flat.enabled) || (solid != null && solid.enabled);
            Point(collider || flat == null && solid == null ? go : null);
            if (hover)
                return true;
            bool solidObject = (flat != null || solid != null) && go.GetComponent<Button>() == null;
            if (step.EndsWith(":right") && go.GetComponent<InputField>() == null && (collider || !solidObject))
            {
                // the right button pressed for a frame over the object: a level's object or a button under the pointer
                Host.MouseButton(1, true);
                Host.Frame();
                Host.MouseButton(1, false);
                if (collider)
                    go.SendMessage("OnMouseOver", SendMessageOptions.DontRequireReceiver);
            }
            else if (solidObject)
            {
                if (!collider)
                    return true; // like Unity's, the click passes by a disabled collider: nothing gets it
                go.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);
                go.SendMessage("OnMouseUp", SendMessageOptions.DontRequireReceiver);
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
            {
                if (!go.GetComponent<Toggle>().interactable)
                    return false; // like a button's, a toggle that is not interactable takes no press
                go.GetComponent<Toggle>().isOn = !go.GetComponent<Toggle>().isOn;
            }
            else if (go.GetComponent<Button>() == null)
            {
                foreach (IPointerDownHandler h in go.GetComponents<IPointerDownHandler>())
                    h.OnPointerDown(new PointerEventData());
                foreach (IPointerUpHandler h in go.GetComponents<IPointerUpHandler>())
                    h.OnPointerUp(new PointerEventData());
            }
            else if (go.GetComponent<Button>().interactable)
                go.GetComponent<Button>().onClick.Invoke();
            else
                return false;
            return true;
        }

        static void Click()
        {
            Host.MouseButton(0, true);
            Host.MouseButton(0, false);
        }

        // Moves the pointer onto an object (null: onto the screen, off every object): as Unity does, the object it
        // leaves gets OnMouseExit (if it has a collider) and the pointer's exit, the one it enters OnMouseEnter and the enter.
        static void Point(GameObject go)
        {
            if (go == pointed)
                return;
            if (pointed != null)
            {
                if (pointed.GetComponent<Collider2D>() != null || pointed.GetComponent<Collider>() != null)
                    pointed.SendMessage("OnMouseExit", SendMessageOptions.DontRequireReceiver);
                foreach (IPointerExitHandler h in pointed.GetComponents<IPointerExitHandler>())
                    h.OnPointerExit(new PointerEventData());
            }
            pointed = go;
            if (go == null)
                return;
            if (go.GetComponent<Collider2D>() != null || go.GetComponent<Collider>() != null)
                go.SendMessage("OnMouseEnter", SendMessageOptions.DontRequireReceiver);
            foreach (IPointerEnterHandler h in go.GetComponents<IPointerEnterHandler>())
                h.OnPointerEnter(new PointerEventData());
        }
    }
}
