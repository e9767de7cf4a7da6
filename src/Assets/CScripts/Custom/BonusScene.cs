/*
 * Offers the player the bonuses they have not yet taken; choosing one marks it taken in the
 * profile, raises current_point_level, saves and returns to the map.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace game
{
    public class BonusScene : MonoBehaviour
    {
        // очки full_game_total, после которых открывается бонус; номер следующего - current_point_level
        public static List<int> point_levels = new List<int> { 50000, 100000, 200000, 300000, 500000 };
        // номера бонусов, которые читает CInGameBonus (ключи профиля bonus{N}_)
        public static List<int> bonuses = new List<int> { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 21, 22, 23, 24, 25, 26, 27 };

        // кнопки бонусов в порядке bonuses
        public List<Button> bonus_buttons;

        void Start()
        {
            // Button i stands for bonuses[i], so the list must hold no more than the 26 numbers
            // there; a taken bonus (key not 0) leaves its button disabled.
            for (int i = 0; i < bonus_buttons.Count; i++)
            {
                // Copied on each pass so each listener keeps its own number.
                int bonus = bonuses[i];
                bonus_buttons[i].interactable = CProfileManager.getProperty("bonus" + bonus + "_") == 0;
                bonus_buttons[i].onClick.AddListener(() => chooseBonus(bonus));
            }
        }

        public void chooseBonus(int bonus)
        {
            CProfileManager.setProperty("bonus" + bonus + "_", 1);
            CProfileManager.setProperty("current_point_level", CProfileManager.getProperty("current_point_level") + 1);
            CProfileManager.saveProfile();
            CSceneManager.Instance.moveToScene("MapScene", false);
        }
    }
}
