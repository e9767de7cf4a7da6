/*
 * Tracks a star score and fills a silver and a gold star image. Silver fills toward NeedToSilver,
 * which sits 10 below NeedToGold, and gold fills over the last 10 points.
 */
using UnityEngine;
using UnityEngine.UI;
using game;

namespace CarGame
{
    public class StarScore : MonoBehaviour
    {
        public int NeedToGold;
       
        private int curentScore;
        private int NeedToSilver;
        private Image SilverStar, GoldStar;
        private Text Count;
        private int deltaSilverGold = 10;

        void Awake() {
            // On easy both thresholds become 0, so getCurentResult always returns 2.
            if (CProfileManager.Difficulty == DIFFICULTY_NAMES.EASY)
                NeedToGold = 0;
            NeedToSilver = NeedToGold - deltaSilverGold;
            if (NeedToSilver < 0)
                NeedToSilver = 0;
            SilverStar = transform.Find("silver_star").GetComponent<Image>();
            GoldStar = transform.Find("gold_star").GetComponent<Image>();
            Count = GetComponentInChildren<Text>();
        }

        // Start is called before the first frame update
        void Start()
        {
            
            ChangeScore(0);
        }
        public void ChangeScore(int delta)
        {
            curentScore += delta;
            if (curentScore < 0)
                curentScore = 0;
            SilverStar.fillAmount = NeedToSilver > 0 ? (float)curentScore/(float)NeedToSilver : 1f;
            // With NeedToGold 25 the silver threshold is 15, and a score of 20 gives a gold fill
            // of (20-15)/10 = 0.5.
            GoldStar.fillAmount = (float)(curentScore- NeedToSilver) / (float)deltaSilverGold;
            Count.text = curentScore.ToString();
        }

        public int getCurentResult(){
            // Returns 2 for gold, 1 for silver and 0 otherwise.
            if(NeedToGold  <= curentScore)
            { 
                return 2;
            }
            if(NeedToSilver <= curentScore)
            {
               return 1;
            }
            return 0;
        }
    }

}
