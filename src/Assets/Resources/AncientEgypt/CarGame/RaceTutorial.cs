/*
 * Shows tutorial images one at a time as the controller reports steps through incStep. Each entry
 * waits until the step count reaches start_step, then shows its image and sets IsPaused. It holds
 * the pause for level_pause_time seconds, keeps the image up unpaused for show_after_pause_time
 * seconds, then hides it and moves on.
 */
using System.Collections.Generic;
using UnityEngine;

namespace game {
    [System.Serializable]
    public class RaceTutorialEntry {
        public int start_step = 0;
        public bool enabled = false;
        public GameObject image;
        /// <summary>
        /// Counted down in place, so each entry runs once. A value of zero or less ends the pause
        /// phase on the next frame.
        /// </summary>
        public float level_pause_time = -1;
        public float show_after_pause_time = 1;

        public void enableImage(bool b) {
            if (image)
                image.SetActive(b);
        }
    }

    public class RaceTutorial : MonoBehaviour {
        public List<RaceTutorialEntry> tutorials;
        public bool IsPaused { get; private set; }

        private int current_tutorial = 0;
        private int current_step = 0;

        public void incStep() {
            current_step++;
        }

        void Update() {
            if (current_tutorial >= tutorials.Count)
                return;
            if (tutorials[current_tutorial].enabled == false) {
                if (tutorials[current_tutorial].start_step <= current_step) {
                    tutorials[current_tutorial].enabled = true;
                    tutorials[current_tutorial].enableImage(true);
                    IsPaused = true;
                }
            } else {
                if(tutorials[current_tutorial].level_pause_time > 0) {
                    tutorials[current_tutorial].level_pause_time -= Time.deltaTime;
                } else if (tutorials[current_tutorial].show_after_pause_time > 0)
                {
                    IsPaused = false;
                    tutorials[current_tutorial].show_after_pause_time -= Time.deltaTime;
                }
                else {
                    IsPaused = false;
                    tutorials[current_tutorial].enableImage(false);
                    // Past the last entry, Update does nothing and IsPaused stays false.
                    current_tutorial++;
                }
            }
        }
    }
}
