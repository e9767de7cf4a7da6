using UnityEngine;
using System.Collections.Generic;

namespace game
{
    public class BonusScene : MonoBehaviour
    {
        // очки full_game_total, после которых открывается бонус; номер следующего - current_point_level
        public static List<int> point_levels = new List<int> { 50000, 100000, 200000, 300000, 500000 };
    }
}
