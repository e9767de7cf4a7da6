/*
 * Runs one timed round of the car game. Each frame it advances every live Border, fires a border's
 * Effect once when its position falls inside the car collider, and destroys borders that reach
 * removeCollider. Every PatternRoadLength seconds, unless the RaceTutorial is paused, it reads the
 * next number from Pattern and spawns one border per decimal digit at distinct random start
 * positions. Border effects call back into ChangeScore, PauseTimer, ActivateShield and
 * destroyBorders. When the CountDownTimer started in Start runs out, FinishGame shows the result
 * panel and writes counters and totals to the profile.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using game;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace CarGame
{
    public class CarGameController : MonoBehaviour
    {

        public int GoldStarCount;
        public List<int> Pattern;
        public float level_time = 30;
        public float PatternRoadLength;
        public List<Transform> StartBordersPositions;
        public List<Border> BordersPrefab;
        public Text scoreText;
        public game.CarController dragon;
        public GameObject level_result_panel,in_game_menu_panel;
        public Animator bg_anim;
        public Collider2D removeCollider;
        private Collider2D dragonCollider;
        /// <summary>
        /// Seconds until the next pattern spawns. Update counts it down and resets it to
        /// PatternRoadLength.
        /// </summary>
        private float ToNextPatternLeft;
        private int patternIndex;
        private Transform BordersConteiner;
        private int score;
        /// <summary>
        /// Bonus total kept apart from score: 750 per destroyBorders call, plus 500 per score point
        /// at the end.
        /// </summary>
        private int full_score;

        public List<Border> activBorders = new List<Border>();

        // Start is called before the first frame update
        void Start()
        {
            ToNextPatternLeft = PatternRoadLength;
            BordersConteiner = transform.Find("Borders");
            // scoreText is overwritten with the first child Text, replacing any value set in the
            // Inspector.
            scoreText = GetComponentInChildren<Text>();
            dragonCollider = dragon.GetComponentInChildren<Collider2D>();
            // Called with zero only to show the starting score.
            ChangeScore(0);
            GetComponentInChildren<CountDownTimer>().StartTimer(level_time,()=> {
                FinishGame();
            });
            // Update reads tutorial.IsPaused every frame, so this lookup must succeed.
            tutorial = this.gameObject.GetComponent<RaceTutorial>();
        }

        // Update is called once per frame
        void Update()
        {
            // Walks backwards so RemoveAt(i) does not shift an unvisited border into the current
            // slot.
            for(int i = activBorders.Count - 1; i >= 0; i--)
            {
                Border b = activBorders[i];
                b.ControllerUpdate(Time.deltaTime);
                // isHit makes the effect fire once per border, even while the border keeps
                // overlapping the car.
                if(b.isHit==false && dragonCollider.OverlapPoint(b.transform.position))
                {
                    b.Effect.Invoke();
                    b.isHit = true;
                }
                if(removeCollider.OverlapPoint(b.transform.position))
                {
                    Destroy(b.gameObject);
                    activBorders.RemoveAt(i);
                }
            }
            // The countdown keeps running during a tutorial pause, so once it has elapsed the next
            // pattern spawns on the first unpaused frame.
            ToNextPatternLeft -= Time.deltaTime;
            if (tutorial.IsPaused)
                return;
            if (ToNextPatternLeft > 0)
                return;
            // Each spawned pattern counts as one tutorial step.
            tutorial.incStep();
            ToNextPatternLeft = PatternRoadLength;

            // Pool of free start slots. getFreeIndex removes each slot it hands out, so borders in
            // one pattern never share a position.
            List<int> indexes = new List<int>();
            for(int i = 0; i < StartBordersPositions.Count; i++)
            {
                indexes.Add(i);
            }
            // Pattern wraps around, so the same sequence repeats for the whole round.
            int curentIndex = Pattern[patternIndex];
            patternIndex++;
            if (patternIndex >= Pattern.Count)
                patternIndex = 0;

            // Digits are read from the lowest. For 213 the prefabs at indices 2, 0 and 1 spawn as
            // three borders in one row.
            while (curentIndex > 0)
            {
                
                Border prefab = BordersPrefab[curentIndex % 10 - 1];
                Border newBorder = Instantiate(prefab, BordersConteiner);
                curentIndex /= 10;
                newBorder.transform.position = StartBordersPositions[getFreeIndex(indexes)].position;
                newBorder.setActiv(1, true);
                // Pushes each border back along its path by a random 0 to 2 seconds of travel.
                newBorder.ControllerUpdate(UnityEngine.Random.Range(-2f, 0f));
                newBorder.gameObject.SetActive(true);
                activBorders.Add(newBorder);
            }
        }

        /// <summary>
        /// Picks and removes a random entry, or returns -1 when the pool is empty.
        /// </summary>
        private int getFreeIndex(List<int> indexes)
        {
            if (indexes.Count <= 0)
                return -1;
            var index = UnityEngine.Random.Range(0, indexes.Count);
            var find_index = indexes[index];
            indexes.RemoveAt(index);
            return find_index;
        }

        public void ChangeScore(int delta)
        {
            // Penalties are dropped entirely while the shield is up. Otherwise the damage effect
            // plays before the score drops.
            if(delta < 0)
            {
               if (dragon.Shield == true)
                    return;
               dragon.showDamage();
            }
            score += delta;
            // Score never goes below zero.
            if (score < 0)
                score = 0;
            scoreText.text = score.ToString();       
        }

        // Начать паузу на время. Отправная точка иконки паузы
        public void PauseTimer(Vector3 from_pos)
        {
            // The pause lasts 7 seconds. from_pos is where the pause icon starts its flight.
            GetComponentInChildren<CountDownTimer>().PauseTimer(7, from_pos);
        }

        private Coroutine shieldTimer;
        public void ActivateShield()
        {
            dragon.Shield = true;
            // A new pickup stops the pending timer, so the shield lasts a full 10 seconds from the
            // latest activation and an earlier timer cannot end it early.
            if (shieldTimer != null)
                StopCoroutine(shieldTimer);
           shieldTimer = StartCoroutine(CommonIncludes.doAfterSeconds(10, ()=> { dragon.Shield = false; }));
        }

        public void destroyBorders() {
            full_score += 750;
            foreach(var b in activBorders)
            {
                // Only negative borders not yet hit are hidden and marked hit. They stay in
                // activBorders, keep moving, and are destroyed at removeCollider.
                if (!b.isHit && b.isNegative) {
                    b.isHit = true;
                    b.gameObject.SetActive(false);
                }
            }
        } 

        public void FinishGame()
        {
            // Pushes the spawn countdown out of reach so no more patterns appear after time runs
            // out.
            ToNextPatternLeft = int.MaxValue;
            //Костыль. Обойти работу анимации (чтобы не дай бог не перезаписалась и таких багов не было). 
            StartCoroutine(CommonIncludes.doAfterSeconds(4,()=> {
                CommonIncludes.getChildGameObject(this.gameObject, "fireworks").SetActive(true);
            }));

            StartCoroutine(CommonIncludes.doAfterSeconds(6, () => {
                CommonIncludes.getChildGameObject(level_result_panel, "bugs_text").GetComponent<Text>().text = TextReplaceController.getTextWithParameter("Best_scarab",score);
                // Each score point adds 500. For example, score 8 plus two destroyBorders uses
                // gives 8*500 + 2*750 = 5500.
                full_score += score * 500;
                CommonIncludes.getChildGameObject(level_result_panel, "total_text").GetComponent<Text>().text = TextReplaceController.getTextByKey("Total").Replace("#p",full_score.ToString());
                level_result_panel.SetActive(true);
           
           activBorders.ForEach(b => { b.gameObject.SetActive(false); });
                activBorders.Clear();
                string sceneName = SceneManager.GetActiveScene().name;  //Пример текущей сцены AncientEgypt_1_2;
                // The level id is the number after the last underscore plus 100, so a name ending
                // in _2 gives keys such as level102_complete_count.
                int index = int.Parse(sceneName.Substring(sceneName.LastIndexOf('_') + 1)) + 100;
                int buf = CProfileManager.getProperty("level" + index + "_complete_count");
                CProfileManager.setProperty("level" +  index + "_complete_count", buf + 1);

                buf = CProfileManager.getProperty("level"+ index + "_scarab");
                CProfileManager.setProperty("level" + index + "_scarab", buf + score);

                int old_best_total = CProfileManager.getProperty("level" + index + "_best_total");
                // A stored best of zero counts as no earlier result. full_game_total grows by the
                // difference: an old best of 3000 and a new total of 4500 add 1500.
                if (old_best_total < full_score || old_best_total == 0)
                {
                    CProfileManager.setProperty("level" + index + "_best_total", full_score);
                    CProfileManager.setProperty("full_game_total", CProfileManager.getProperty("full_game_total")+Mathf.Abs(full_score - old_best_total));
                }

                // award27_ accumulates score across rounds.
                CProfileManager.setProperty("award27_", CProfileManager.getProperty("award27_") + score);

                CProfileManager.saveProfile();              
            }));
        
        }

                RaceTutorial tutorial;
        /// <summary>
        /// Opening the menu sets time scale to 0, which freezes time-scaled updates, and pauses all
        /// sounds. Closing it restores time scale 1.
        /// </summary>
        public void showInGameMenu(bool b) {
            in_game_menu_panel.SetActive(b);
            CSoundManager.SetAllSoundPause(b);
            Time.timeScale = (b==true)?0:1;
        }

        void LateUpdate() {
            // Escape opens the menu only when it is closed and never closes it.
            if (Input.GetKeyUp(KeyCode.Escape) && !in_game_menu_panel.activeSelf)
            {
                showInGameMenu(true);
            }
        }

        public void showSimplePanel(string next_scene) {
            var panel = CommonIncludes.getChildGameObject(in_game_menu_panel, "simple_panel");
            CommonIncludes.getChildGameObject(panel, "title").GetComponent<Text>().text = TextReplaceController.getTextByKey(next_scene + "Message");
            panel.SetActive(true);
            CSoundManager.buttonClick();
            // Old listeners are cleared so reopening the panel for another scene does not stack
            // several scene changes on one click.
            CommonIncludes.getChildGameObject(panel, "yes_button").GetComponent<Button>().onClick.RemoveAllListeners();
            CommonIncludes.getChildGameObject(panel, "yes_button").GetComponent<Button>().onClick.AddListener(() => {
                moveToScene(next_scene);
            });
        }

        public void moveToScene(string scene_name) {
            // Resets the time scale that showInGameMenu may have set to 0 before leaving the
            // scene.
            Time.timeScale = 1f;
            GameController.Current_level_number = 1;
            CSoundManager.buttonClick();
            // The name RestartScene reloads the active scene instead of loading a scene by that
            // name.
            if (scene_name == "RestartScene")
                CSceneManager.Instance.moveToScene(SceneManager.GetActiveScene().name);
            else CSceneManager.Instance.moveToScene(scene_name);
        }
    }
}
