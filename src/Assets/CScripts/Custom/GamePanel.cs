/*
 * Keeps panels in a tree through an optional Parent. A panel is current when it is active with no
 * open child; a child opens only while its parent is current, and only a current panel can close.
 * A static registry lets Escape find the current panel.
 */
using UnityEngine;
using System.Collections.Generic;

namespace game
{
    public class GamePanel : MonoBehaviour
    {
        [SerializeField]
        GamePanel Parent;
        bool isChildIsActiv = false;
        static List<GamePanel> AllPanels = new List<GamePanel>();

        public bool isCurent
        {
            get
            {
                return gameObject.activeSelf && !isChildIsActiv;
            }
        }
        // Use this for initialization
        void Start()
        {
            // Destroyed panels compare equal to null, so stale entries from an unloaded scene
            // reset the registry. Panels register in Start, so only after they first become
            // active.
            if (AllPanels.Exists((p) => (p == null)))
                AllPanels.Clear();
            if (!AllPanels.Contains(this))
                AllPanels.Add(this);
        }

        public static void CloseCurentPanel()
        {
            if (AllPanels.Exists((p) => (p == null)))
                return;
            // Closes the first current panel in registration order.
            foreach (GamePanel p in AllPanels)
            {
                if (p.isCurent)
                {
                    p.Close();
                    break;
                }
            }
        }

        public void Open()
        {
            if (gameObject.activeSelf)
                return;
            if (Parent)
            {
                if (!Parent.isCurent)
                    return;
                Parent.isChildIsActiv = true;
            }
            gameObject.SetActive(true);
            CSoundManager.buttonClick();
        }
        public void Close()
        {
            if (!isCurent)
                return;
            if (Parent)
            {
                Parent.isChildIsActiv = false;
            }
            gameObject.SetActive(false);
            CSoundManager.buttonClick();
        }
    }
}
