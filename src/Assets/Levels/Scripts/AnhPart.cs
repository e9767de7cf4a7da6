/*
 * Counts collectible parts per level: each live instance adds one to a shared static total, and
 * addPart saves one more found part to the profile, both per level and overall, until the found
 * count reaches that total.
 */
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class AnhPart : MonoBehaviour
    {
        void Start()
        {

            full_level_count++;

            found_count = CProfileManager.getProperty("anh_part" + game.GameController.Current_level_number);
        }

        void OnDestroy()
        {
            full_level_count--;
        }

        public void addPart()
        {
            int level = game.GameController.Current_level_number;
            // Stops counting once every live instance's part has been found.
            if (found_count < full_level_count)
            {
                int count = CProfileManager.getProperty("all_anh_parts");
                CProfileManager.setProperty("all_anh_parts", count + 1);
                found_count++;
                CProfileManager.setProperty("anh_part" + level, found_count);
                CProfileManager.saveProfile();
            }
        }

        // current level 
        static int found_count = 0;
        static int full_level_count = 0;

    }
}
