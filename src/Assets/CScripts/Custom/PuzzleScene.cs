/*
 * Opening the puzzle clears the puzzle_attention flag that makes the main menu show its attention
 * marker. It then hides every active child Image of parts_holder whose name is a profile property
 * with a non-zero value.
 */
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    /// <summary>
    /// puzzle
    /// </summary>
    public class PuzzleScene : MonoBehaviour
    {
        public GameObject parts_holder;

        // Start is called before the first frame update
        void Start()
        {
            if (CProfileManager.getProperty("puzzle_attention") != 0)
            {
                CProfileManager.setProperty("puzzle_attention", 0);
                CProfileManager.saveProfile();
            }
            Image[] parts = parts_holder.GetComponentsInChildren<Image>();
            foreach (Image p in parts)
            {
                if (CProfileManager.getProperty(p.name) != 0)
                {
                    p.gameObject.SetActive(false);
                }
            }
        }
    }
}
