/*
 * Sweeps a tower's aim back and forth through a list of positions. While the tower is enabled,
 * every rotate_timer seconds it hides the current zone image and moves the index one step. The
 * tower's radar, the head sprite and the shown zone image then switch to the new position. Once
 * the NeedStepByStep ratio reaches half, the interval becomes 12 seconds.
 */
using System.Collections.Generic;
using UnityEngine;

namespace game
{
    [System.Serializable]
    public class CannonPos
    {
        public UnityEngine.Sprite head_image = null;
        public UnityEngine.Collider2D radar = null;
        public GameObject zone_image = null;
    }

    public class CannonRotate : MonoBehaviour
    {
        public SpriteRenderer head;
        public GameObject radar_image;
        public List<CannonPos> positions;
        public float rotate_timer = 8;
        Tower tower;
        NeedStepByStep need_sbs;

        float current_timer = 0f;
        int current_pos = 0;
        int step = 1;

        bool timer_single_updated = false;

        // Use this for initialization
        void Start()
        {
            tower = GetComponent<Tower>();
            need_sbs = GetComponent<NeedStepByStep>();
        }

        // Update is called once per frame
        void Update()
        {
            if (tower.isEnabled())
            {
                current_timer += Time.deltaTime;
                if (current_timer > rotate_timer)
                {
                    current_timer = 0f;
                    positions[current_pos].zone_image.SetActive(false);
                    current_pos += step;
                    // Direction reverses at either end. For example, three positions are visited
                    // 0, 1, 2, 1, 0, 1.
                    if (current_pos == 0 || current_pos == positions.Count - 1)
                        step = -step;

                    tower.radar = positions[current_pos].radar;
                    head.sprite = positions[current_pos].head_image;
                    positions[current_pos].zone_image.SetActive(true);
                }

                // Runs only once; the flag keeps later frames from setting the timer again.
                if(!timer_single_updated && need_sbs.getRatio() >= 0.5f)
                {
                    timer_single_updated = true;
                    rotate_timer = 12;
                }
            }
        }
    }
}
