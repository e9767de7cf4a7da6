/*
 * Runs a jousting mini-game as a run of fights, all driven by the tornamentSequence coroutine.
 * Awake picks the dialog settings from the level number. closeDialog restores time and calls
 * TournamentStart, which builds the name tables and background materials, shuffles the appearance
 * arrays and starts the sequence. Each pass dresses the opponent, counts down and waits for a
 * click. It then accelerates and closes the distance, and slows Time.timeScale while the player
 * aims. The resulting LastHit becomes a result, points and animations. The sequence restarts
 * itself for the next fight or shows the finale and writes profile statistics. Speeds, distances
 * and Time.timeScale are shared by the sequence and its helper methods.
 */
using game;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace tournament
{
    /// <summary>
    /// Per-level dialog key and portrait sprites that Awake copies into the CDialog component.
    /// </summary>
    [Serializable]
    public class TournamentSettings
    {
        public string DialogString;
        public List<Sprite> PersSprites;
    }
    public class TournamentControoller : MonoBehaviour
    {
        /// <summary>
        /// Every value except NONE is used as an index into AudioClips, so the clips must be
        /// assigned in this order.
        /// </summary>
        private enum SoundIndex
        {
            NONE=-1,
            HORSES=0,
            CLICK_ON_TAGRET=1,
            FALLEN_FROM_HORSE=2,
            HIT_ON_SHILD=3,
            LOSE=4,
            SPEAR_TO_ARMOR_HIT=5,
            START_BATTLE=6,
            VICTORY=7
        }

        public List<TournamentSettings> Settings;
        /// <summary>
        /// Grows with player clicks during acceleration and is multiplied by 12 after the riders
        /// meet. The thresholds in showBubble and fightResultByLastHit are compared against this
        /// multiplied value.
        /// </summary>
        public float SpeedLeft;
        public float SpeedRight;
        public float StartDistance;

        /// <summary>
        /// Overwritten to 3 by resetParams and counted down in scaled seconds by accelerationStep.
        /// </summary>
        public float AccelerationTime;

        public RectTransform powermeter;
        public Animator knightLeft;
        public Animator knightRight;
        public Animator horseLeft;
        public Animator horseRight;
        /// <summary>
        /// Set to TARGETING before aiming. The targeting loop ends early only once this public
        /// field holds another state.
        /// </summary>
        public HitMenuState LastHit;
        public HitPanelControl HitPanel;
        public Animation Bubble;

        public string GGName;

        public Sprite[] HorseHeads;
        public Sprite[] HorseLeg;
        public Sprite[] HorseReins;
        public Sprite[] HorseTail;
        public Sprite[] Blanket;
        public Sprite[] KnightHeads;
        public Sprite[] KnightShild;
        public Sprite[] KnightSpears;

        public AudioClip[] AudioClips;

        public GameObject in_game_menu_panel;

        private string[] knightNames;
        private string[] knightSecondNames;
        /// <summary>
        /// A shuffled permutation of horse sprite indices, so the head and hoof sprites of one
        /// horse share an index.
        /// </summary>
        private int[] horseRemap;

        /// <summary>
        /// Its length sets how many background layers are scrolled. Element i is the parallax
        /// factor for child i of "left" and "right".
        /// </summary>
        public float[] multiplierLayerSpeed;

        private int speedId = Animator.StringToHash("speed");
        private int stopId = Animator.StringToHash("stop");
        private int runId = Animator.StringToHash("run");

        private Material[] RightLayers;
        private Material[] LeftLayers;
        private string textureName = "_MainTex";

        /// <summary>
        /// Both start at StartDistance and shrink as the riders advance. The riders meet once their
        /// sum reaches zero.
        /// </summary>
        private float leftCurentDistance;
        private float rightCurentDistance;

        /// <summary>
        /// Speed thresholds in units of SpeedLeft after the twelvefold boost. Before the boost they
        /// match 0.5 and 0.75.
        /// </summary>
        private float normalSpeed = 6;
        private float hightSpeed = 9;

        /// <summary>
        /// Added only to layer 0. It starts as (0, 10) and becomes (shift, 0) once acceleration
        /// ends.
        /// </summary>
        private Vector2 ZeroOffset;

        private int layerCount;

        private int fightCount;
        private int fightNumber;
        /// <summary>
        /// Number of the most recent lost fight, or 0 if no fight has been lost.
        /// </summary>
        private int lastLose;
        private int winCount;
        private bool[] wins;

        private AudioSource audioSorce;
        private int totalPoints;
        private float difficultyTimeScale;

        /// <summary>
        /// Time scale saved when the in-game menu opens, so that slow motion resumes at the same
        /// rate when it closes.
        /// </summary>
        private float last_time_scale = 1.0f;

        private void Awake()
        {

            // The last two digits pick the settings, e.g. level 203 uses Settings[2]. Zero, or one
            // past the end, falls back to the first entry.
            int index = GameController.Current_level_number % 100;
            if (index <= 0 || index == Settings.Count + 1)
            {
                index = 1;
            }

            TournamentSettings currentSetings = Settings[index - 1];
            CDialog dialog = GetComponent<CDialog>();
            dialog.strings_key = currentSetings.DialogString;
            dialog.persSprites = currentSetings.PersSprites.ToArray();

            CSoundManager.setMusicVolume(CSoundManager.musicVolume / 2.0f);
            // The private source that startSound plays every clip through.
            audioSorce = gameObject.AddComponent<AudioSource>();
            print("CUR LEVEL: " + GameController.Current_level_number);
        }

        public void closeDialog()
        {
            // The sequence waits in scaled time, so normal speed must be restored before it
            // starts.
            Time.timeScale = 1;
            TournamentStart();
        }

        private void TournamentStart()
        {
            int key = CProfileManager.GetInt("TournamentKey", 10);
            // Integer division: key 10 gives a slow-motion factor of 4, key 25 gives 3.
            difficultyTimeScale = 5 - key / 10;
            fightCount = 2 + key / 5;

            // The inspector value is a text key and is replaced here by its localized text.
            GGName = TextReplaceController.getTextByKey(GGName);

            // Keys "sir_1".."sir_45" and "sec_1".."sec_45" are localized on demand by getEnemyName
            // after shuffling.
            knightNames = new string[45];
            knightSecondNames = new string[45];

            for (int i = 0; i < knightNames.Length; i++)
            {
                knightNames[i] = "sir_" + (i + 1);
                knightSecondNames[i] = "sec_" + (i + 1);
            }

            // The "left" and "right" children must each have at least this many Renderer children.
            // Reading .material gives each renderer its own material instance, so its offset can
            // change independently.
            layerCount = multiplierLayerSpeed.Length;
            RightLayers = new Material[layerCount];
            LeftLayers = new Material[layerCount];
            Transform tLeft = transform.Find("left");
            Transform tRight = transform.Find("right");
            for (int i = 0; i < layerCount; i++)
            {
                LeftLayers[i] = tLeft.GetChild(i).GetComponent<Renderer>().material;
                RightLayers[i] = tRight.GetChild(i).GetComponent<Renderer>().material;
            }

            ZeroOffset = new Vector2(0, 10);

            horseRemap = new int[HorseHeads.Length];
            for (int i = 0; i < horseRemap.Length; i++)
            {
                horseRemap[i] = i;
            }

            // mixFirstN shuffles in place and returns the same array, so these assignments keep
            // the existing references.
            horseRemap = mixFirstN(horseRemap);
            knightNames = mixFirstN(knightNames);
            knightSecondNames = mixFirstN(knightSecondNames);
            Blanket = mixFirstN(Blanket);
            KnightHeads = mixFirstN(KnightHeads);
            KnightShild = mixFirstN(KnightShild);
            KnightSpears = mixFirstN(KnightSpears);

            // The fight count is fixed at three before wins is sized. wins must be at least as
            // long as the number of fights played.
            fightCount = 3;
            lastLose = 0;
            winCount = 0;
            totalPoints = 0;
            fightNumber = 1;
            wins = new bool[fightCount];
            // Stops any running sequence so that a restart never drives two sequences at once.
            StopAllCoroutines();
            StartCoroutine(tornamentSequence());
        }

        private IEnumerator tornamentSequence()
        {
            knightLeft.Play(stopId);
            horseLeft.Play(stopId);
            knightRight.Play(stopId);
            horseRight.Play(stopId);
            // Gives the animators a frame to apply the stop state before resetParams disables
            // them.
            yield return null;

            transform.Find("Canvas").Find("Center").gameObject.SetActive(true);
            resetParams();
            {
                // Fight k uses horse index horseRemap[k] with Blanket[k], and head k with shield
                // k, while k is below the shorter array length. First selects hoof and head
                // sprites, and Second is the blanket drawn on the "horse" renderer.
                var blanket = getSincPair(horseRemap, Blanket, fightNumber - 1);//rnd
                var head_sheald = getSincPair(KnightHeads, KnightShild, fightNumber - 1);
                Sprite spear = KnightSpears[UnityEngine.Random.Range(0, KnightSpears.Length)];
                #region Set Sprites
                // Renderers are matched by name: "hoof" and "head" as substrings, "horse" exactly.
                // Only the right-hand opponent is re-dressed each fight.
                foreach (SpriteRenderer renderer in horseRight.GetComponentsInChildren<SpriteRenderer>())
                {
                    if (renderer.name.Contains("hoof"))
                    {
                        renderer.sprite = HorseLeg[blanket.First];
                    }
                    else if (renderer.name == "horse")
                    {
                        renderer.sprite = blanket.Second;
                    }
                    else if (renderer.name.Contains("head"))
                    {
                        renderer.sprite = HorseHeads[blanket.First];
                    }
                }
                foreach (SpriteRenderer renderer in knightRight.GetComponentsInChildren<SpriteRenderer>())
                {
                         if (renderer.name == "spear")    { renderer.sprite = spear; }
                    else if (renderer.name == "head")     { renderer.sprite = head_sheald.First; }
                    else if (renderer.name.Contains("shield")) { renderer.sprite = head_sheald.Second; }
                }
                #endregion
            }
            {
                #region start
                Transform start = transform.Find("Canvas").Find("Start");
                start.gameObject.SetActive( true);
                // Shown as, e.g., "2/3".
                string param = fightNumber + "/" + fightCount;
                start.Find("Head").GetComponent<Text>().text = TextReplaceController.getTextWithParameter("RoyalTournament", param);
                string knightName = getEnemyName(fightNumber);
                start.Find("Head").Find("Body").GetComponent<Text>().text = TextReplaceController.getTextWithParameter("JohnVS", knightName);
                yield return new WaitForSeconds(3);
                start.gameObject.SetActive( false);
                #endregion
            }
            {
                var count = transform.Find("Canvas").Find("Counter").gameObject;
                count.SetActive(true);
                Text countText = count.GetComponentInChildren<Text>();
                foreach (string str in new string[] { "3", "2", "1" })
                {
                    countText.text = str;
                    yield return new WaitForSeconds(1);
                }
                count.SetActive(false);
            }
            startSound(SoundIndex.START_BATTLE);
            // The animators are still disabled from resetParams, so they start moving only after
            // the click enables them.
            knightLeft.Play(runId);
            horseLeft.Play(runId);
            knightRight.Play(runId);
            horseRight.Play(runId);
            showHint("Click!", MouseClick.both);
            // Freezes the scene while waiting. The loop still runs because yield null does not
            // depend on the time scale.
            Time.timeScale = 0;
            while (!Input.GetMouseButtonUp(1) && !Input.GetMouseButtonUp(0))
            {//ждем клика
                yield return null;
            }
            Time.timeScale = 1;
            startSound(SoundIndex.HORSES);
            knightLeft.enabled = true;
            horseLeft.enabled = true;
            knightRight.enabled = true;
            horseRight.enabled = true;
            // Runs for about three scaled seconds, gathering speed from clicks and scrolling the
            // background each frame.
            while (AccelerationTime > 0)
            {//ускоряемся
                accelerationStep();
                moveStep();
                spritePositionSet();
                yield return null;
            }
            showHint("NotClick", MouseClick.none);
            //всадники разогнались, центрирование
            float meetTime = (leftCurentDistance + rightCurentDistance) / (SpeedLeft + SpeedRight);
            float ZeroShift = leftCurentDistance - meetTime * SpeedLeft;
            ZeroOffset = new Vector2(ZeroShift, 0);
            // Continues while the sum of the distances is still positive.
            while (-leftCurentDistance < rightCurentDistance)
            {//двигаемся до столкновения
                moveStep();
                spritePositionSet();
                yield return null;
            }
            //fix collide position
            float center = (-leftCurentDistance + rightCurentDistance) / 2f;
            leftCurentDistance = -center;
            rightCurentDistance = center;
            transform.Find("Canvas").Find("Center").gameObject.SetActive( false);
            spritePositionSet();
            yield return null;
            // The boosted speeds drive the on-screen charge and the weak, normal and strong speed
            // checks.
            SpeedLeft *= 12;
            SpeedRight *= 12;
            //столкнулись
            float hitDistance = 8.1f;
            while (hitDistance > 4)
            {//продолжаем движение до столкновения с экраном
                hitDistance -= moveOverScreenStep(FightResult.NONE);
                yield return null;
            }
            // Higher speed and difficulty give slower time. SpeedLeft 7.2 with factor 4 gives
            // 1/(6.7*4), about 0.037.
            Time.timeScale = 1 / ((SpeedLeft - 0.5f) * difficultyTimeScale);//замедлить время
            LastHit = HitMenuState.TARGETING;
            HitPanel.gameObject.SetActive( true);
            showHint("Targeting", MouseClick.both);
            while (hitDistance > 0 && LastHit == HitMenuState.TARGETING)
            {
                hitDistance -= moveOverScreenStep(FightResult.NONE);
                yield return null;
            }
            startSound(SoundIndex.CLICK_ON_TAGRET);
            Time.timeScale = 1;
            hideHint();
            while (hitDistance > 0)
            {//продолжаем движение до столкновения с экраном
                hitDistance -= moveOverScreenStep(FightResult.NONE);
                yield return null;
            }
            //столкнулись с экраном
            if (LastHit == HitMenuState.TARGETING)
            {//пустое нажатие
                HitPanel.SetLastHit();
            }

            FightResult result = fightResultByLastHit(LastHit);
            soundByLasthit(LastHit);
            AnimateResult(result);
            pointsFromResult(result);
            // Relies on FightResult declaring the winning outcomes before LEFT_FALL.
            wins[fightNumber - 1] = result < FightResult.LEFT_FALL;
            if (wins[fightNumber - 1])
            {
                winCount += 1;
            }
            else 
            {
                lastLose = fightNumber;
            }
            // The riders keep moving off screen while the bubble and end screen show. This
            // coroutine is stopped before the next fight.
            Coroutine animation = StartCoroutine(moveAway(result));
            showBubble(LastHit, SpeedLeft);
            float timeToKnightFall = 0.5f;
            yield return new WaitForSeconds(timeToKnightFall);
            if (result == FightResult.LEFT_FALL || result == FightResult.RIGHT_FALL)
            {
                startSound(SoundIndex.FALLEN_FROM_HORSE);
            }
            // Two scaled seconds pass in total after the impact.
            yield return new WaitForSeconds(2 - timeToKnightFall);
            Time.timeScale = 1;

            #region end
            {
                var end = transform.Find("Canvas").Find("End");
                end.gameObject.SetActive( true);
                // The player wins unless this very fight was the latest loss.
                string winerName = lastLose != fightNumber ? GGName : getEnemyName(fightNumber);
                end.Find("Head").GetComponent<Text>().text = TextReplaceController.getTextWithParameter("Winer", winerName);
                int pointsCount = pointsFromResult(result);
                end.Find("Body").GetComponent<Text>().text = pointsCount <= 0 ? string.Empty : TextReplaceController.getTextWithParameter("Points", pointsCount);
                yield return new WaitForSeconds(3);
                end.gameObject.SetActive( false);

            }
            #endregion
            fightNumber += 1;
            // Points are added only after the end screen, so totalPoints excludes the current
            // fight while that screen shows.
            totalPoints += pointsFromResult(result);
            // The next fight runs as a fresh coroutine, and this one ends. The fight counters live
            // in fields, so they carry over.
            if (fightNumber <= fightCount)
            {//следующий бой
                StopCoroutine(animation);
                StartCoroutine(tornamentSequence());
                yield break;
            }
            #region finale
            {
                // A strict majority wins, e.g. two of three fights beats 1.5.
                bool isWin = winCount > fightCount / 2f;
                startSound(isWin ? SoundIndex.VICTORY : SoundIndex.LOSE);
                var final = transform.Find("Canvas").Find("Final");
                final.gameObject.SetActive(true);
                string winerName = isWin ? GGName : getEnemyName(lastLose);
                final.Find("Winer").GetComponent<Text>().text = TextReplaceController.getTextWithParameter("Winer", winerName);
                final.Find("WinCount").GetComponent<Text>().text = TextReplaceController.getTextWithParameter("WinCount", isWin ? winCount : fightCount);
                final.Find("LosersHead").GetComponent<Text>().text = TextReplaceController.getTextByKey("Losers");
                var losersText = new System.Text.StringBuilder();
                // Only won fights are listed, numbered among themselves. Wins {true, false, true}
                // give "1." for fight 1 and "2." for fight 3.
                for (int i = 1, order = 0; i <= fightCount; i++)
                {
                    if (wins[i - 1])
                    {
                        order += 1;
                        losersText.Append(order);
                        losersText.Append(". ");
                        losersText.Append(i == lastLose && !isWin ? GGName : getEnemyName(i));
                        losersText.Append("\r\n");
                    }
                }
                final.Find("Losers").GetComponent<Text>().text = losersText.ToString();
                final.Find("TotalPoints").GetComponent<Text>().text = isWin ? TextReplaceController.getTextWithParameter("TotalPoints", totalPoints) : string.Empty;
                yield return new WaitForSeconds(5);
                // After five seconds, waits for a left-button release before leaving the finale.
                while (!Input.GetMouseButtonUp(0))
                {
                    yield return null;
                }
                final.gameObject.SetActive (false);
            }
            #endregion

            // With no CSceneManager instance, the tournament restarts in place instead of changing
            // scene.
            if (!CSceneManager.Instance)
            {
                TournamentStart();
                yield break;
            }
            #region resutScreen
            {
                int key = CProfileManager.GetInt("TournamentKey", 10);
                // A key that is a multiple of 10 marks a final. Only then is the best score stored
                // under "Tournament_" + key and the map loaded.
                bool isFinal = key % 10 == 0;
                if (isFinal)
                {
                    int curNum = CProfileManager.getProperty("Tournament_" + key);
                    CProfileManager.setProperty("Tournament_" + key, Math.Max(totalPoints, curNum));
                }


                string scene = isFinal ? "MapScene": "MainMenuScene";
                {//statistics
                    int lvl_num = GameController.Current_level_number;
                    // full_game_total grows by the improvement only. A best of 5000 beaten by
                    // 12000 adds 7000.
                    int before = CProfileManager.getProperty("level" + lvl_num + "_best_total");
                    if (before < totalPoints)
                    {
                        CProfileManager.setProperty("level" + lvl_num + "_best_total", totalPoints);
                        CProfileManager.setProperty("full_game_total", CProfileManager.getProperty("full_game_total") + Mathf.Abs(before - totalPoints));
                    }
                    if (CProfileManager.getProperty("level" + lvl_num + "_best_horses") < winCount)
                    {
                        CProfileManager.setProperty("level" + lvl_num + "_best_horses", winCount);
                    }
                    CProfileManager.setProperty("level" + lvl_num + "_complete_count", CProfileManager.getProperty("level" +
                        lvl_num + "_complete_count") + 1);
                    CProfileManager.saveProfile();
                    // Resets the level number after the statistics are saved under the current
                    // one.
                    GameController.Current_level_number = 1;
                }
                //REDIRECT
                moveToScene(scene);
            }
            #endregion
        }

        #region StaticMetods
        /// <summary>
        /// A speed word prefixes body and head hits. Miss and shield hits replace the text. A
        /// head-through-shield hit is a shield break above hightSpeed; otherwise it appends the
        /// shield text. For example, speed 10 with a head hit gives the strong prefix plus the head
        /// text.
        /// </summary>
        private void showBubble(HitMenuState lastHit, float speed)
        {
            Bubble.Play();
            string text = string.Empty;
            if (speed < normalSpeed)
            {
                text = TextReplaceController.getText("%Weak_hit%") + " ";
            }
            else if (speed > hightSpeed)
            {
                text = TextReplaceController.getText("%Strong_hit%") + " ";
            }

            switch (lastHit)
            {
                case HitMenuState.MISS:
                    text = TextReplaceController.getText("%Miss_hit%");
                    break;
                case HitMenuState.HIT_SHILD:
                    text = TextReplaceController.getText("%Shild_hit%");
                    break;
                case HitMenuState.HIT_BODY:
                    text += TextReplaceController.getText("%Body_hit%");
                    break;
                case HitMenuState.HIT_HEAD:
                    text += TextReplaceController.getText("%Head_hit%");
                    break;
                case HitMenuState.HIT_HEAD_THROUGH_SHILD:
                    if (speed > hightSpeed)
                    {
                        text = TextReplaceController.getText("%Shild_break%");
                    }
                    else
                    {
                        text += TextReplaceController.getText("%Shild_hit%");
                    }
                    break;

            }
            Bubble.GetComponentInChildren<Text>().text = text;
        }

        /// <summary>
        /// Restores the fixed start positions, disables the animators, zeroes both speeds and
        /// points the power meter straight up at 90 degrees.
        /// </summary>
        private void resetParams()
        {
            AccelerationTime = 3f;
            leftCurentDistance = StartDistance;
            rightCurentDistance = StartDistance;
            spritePositionSet();
            knightRight.transform.parent.localPosition = new Vector3(6.65f, -2.67f, -.86f);
            knightLeft.transform.parent.localPosition = new Vector3(-4.86f, -3.27f, -1.74f);
            horseRight.transform.localPosition = Vector3.zero;
            horseLeft.transform.localPosition = Vector3.zero;
            knightRight.transform.localPosition = new Vector3(.24f, 0, -.01f);
            knightLeft.transform.localPosition = new Vector3(.24f, 0, .01f);
            knightLeft.enabled = false;
            horseLeft.enabled = false;
            knightRight.enabled = false;
            horseRight.enabled = false;
            SpeedLeft = 0;
            SpeedRight = 0;
            powermeter.rotation = Quaternion.Euler(0, 0, 90);
        }

        /// <summary>
        /// Keeps both riders moving until 200 units have been covered. A fallen side moves only its
        /// horse.
        /// </summary>
        private IEnumerator moveAway(FightResult result)
        {
            float hitDistance = 0;
            while (hitDistance > -200)
            {
                hitDistance -= moveOverScreenStep(result);
                yield return null;
            }
        }
        /// <summary>
        /// Only outcomes against the right-hand opponent score. NONE and all left outcomes give 0.
        /// </summary>
        private int pointsFromResult(FightResult result)
        {
            switch (result)
            {
                case FightResult.RIGHT_FALL:
                    return 7500;
                case FightResult.RIGHT_SHILD:
                    return 6000;
                case FightResult.RIGHT_SPEAR:
                    return 5000;
            }
            return 0;
        }

        private void showHint(string key, MouseClick mouseHint = MouseClick.none)
        {
            var hint = transform.Find("Canvas").Find("Hint");
            hint.gameObject.SetActive(true);
            hint.GetComponentInChildren<Text>().text = TextReplaceController.getTextByKey(key);
            var mouse = hint.Find("Mouse");
            mouse.gameObject.SetActive(mouseHint != MouseClick.none);
            if (mouseHint != MouseClick.none)
            {
                mouse.Find("Left").gameObject.SetActive(mouseHint == MouseClick.left || mouseHint == MouseClick.both);
                mouse.Find("Right").gameObject.SetActive(mouseHint == MouseClick.right || mouseHint == MouseClick.both);
            }
        }
        private void hideHint()
        {
            transform.Find("Canvas").Find("Hint").gameObject.SetActive( false);
        }

        /// <summary>
        /// Each frame adds 0.155 * deltaTime to the left speed, about 0.47 over three seconds, plus
        /// 0.016 for each mouse release. The right speed gains a random amount averaging 0.175 *
        /// deltaTime. The meter turns 180 degrees per unit, so speed 0.5 points it at 0 degrees.
        /// </summary>
        private void accelerationStep()
        {
            AccelerationTime -= Time.deltaTime;
            SpeedLeft += (Input.GetMouseButtonUp(1) || Input.GetMouseButtonUp(0) ? 0.016f : 0) + Time.deltaTime * 0.62f / 4f;
            SpeedRight += UnityEngine.Random.Range(0f, Time.deltaTime * 0.7f) / 2f;
            knightLeft.SetFloat(speedId, SpeedLeft);
            horseLeft.SetFloat(speedId, SpeedLeft);
            knightRight.SetFloat(speedId, SpeedRight);
            horseRight.SetFloat(speedId, SpeedRight);
            powermeter.rotation = Quaternion.Euler(0, 0, 90 - SpeedLeft * 180);
        }

        private void moveStep()
        {
            leftCurentDistance -= SpeedLeft * Time.deltaTime;
            rightCurentDistance -= SpeedRight * Time.deltaTime;
        }

        /// <summary>
        /// Layer 0 adds ZeroOffset. The right side starts from its texture scale, so both halves
        /// scroll toward each other at each layer's parallax factor.
        /// </summary>
        private void spritePositionSet()
        {
            float scale = RightLayers[0].GetTextureScale(textureName).x;
            LeftLayers[0].SetTextureOffset(textureName, ZeroOffset + new Vector2(-leftCurentDistance * multiplierLayerSpeed[0], 0));
            RightLayers[0].SetTextureOffset(textureName, ZeroOffset + new Vector2(scale + rightCurentDistance * multiplierLayerSpeed[0], 0));
            for (int i = 1; i < layerCount; i++)
            {
                scale = RightLayers[i].GetTextureScale(textureName).x;
                LeftLayers[i].SetTextureOffset(textureName, new Vector2(-leftCurentDistance * multiplierLayerSpeed[i], 0));
                RightLayers[i].SetTextureOffset(textureName, new Vector2(scale + rightCurentDistance * multiplierLayerSpeed[i], 0));
            }
        }

        /// <summary>
        /// Moves the knight's parent, which holds the knight and horse, unless that side fell. In
        /// that case only the horse moves and the knight stays behind.
        /// </summary>
        private float moveOverScreenStep(FightResult result)
        {
            float leftShift = SpeedLeft * Time.deltaTime;
            float rightShift = SpeedRight * Time.deltaTime;
            if (result != FightResult.LEFT_FALL)
            {
                knightLeft.transform.parent.position += new Vector3(leftShift, 0, 0);
            }
            else
            {
                horseLeft.transform.position += new Vector3(leftShift, 0, 0);
            }
            if (result != FightResult.RIGHT_FALL)
            {
                knightRight.transform.parent.position -= new Vector3(rightShift, 0, 0);
            }
            else
            {
                horseRight.transform.position -= new Vector3(rightShift, 0, 0);
            }
            return leftShift + rightShift;
        }

        /// <summary>
        /// SpeedLeft here is the boosted value. A body hit at 7.2 is not below normalSpeed 6, so it
        /// gives RIGHT_SPEAR.
        /// </summary>
        private FightResult fightResultByLastHit(HitMenuState hit)
        {
            switch (hit)
            {
                case HitMenuState.MISS: return FightResult.LEFT_FALL;
                case HitMenuState.HIT_SHILD: return FightResult.LEFT_SPEAR;
                case HitMenuState.HIT_BODY: return normalSpeed > SpeedLeft ? FightResult.LEFT_SHILD : FightResult.RIGHT_SPEAR;
                case HitMenuState.HIT_HEAD_THROUGH_SHILD: return hightSpeed > SpeedLeft ? FightResult.LEFT_SPEAR : FightResult.RIGHT_SHILD;
                case HitMenuState.HIT_HEAD: return normalSpeed > SpeedLeft ? FightResult.RIGHT_SPEAR : FightResult.RIGHT_FALL;
            }
            return FightResult.RIGHT_FALL;
        }

        private void soundByLasthit(HitMenuState hit)
        {
            switch (hit)
            {
                case HitMenuState.HIT_SHILD:
                case HitMenuState.HIT_HEAD_THROUGH_SHILD:
                    startSound(SoundIndex.HIT_ON_SHILD);
                    break;
                case HitMenuState.HIT_BODY:
                case HitMenuState.HIT_HEAD:
                    startSound(SoundIndex.SPEAR_TO_ARMOR_HIT);
                    break;
            }
        }

        private void AnimateResult(FightResult result)
        {
            switch (result)
            {
                case FightResult.RIGHT_FALL: knightRight.Play("fall"); break;
                case FightResult.RIGHT_SHILD: knightRight.Play("shild"); break;
                case FightResult.RIGHT_SPEAR: knightRight.Play("spear"); break;
                case FightResult.LEFT_FALL: knightLeft.Play("fall"); break;
                case FightResult.LEFT_SHILD: knightLeft.Play("shild"); break;
                case FightResult.LEFT_SPEAR: knightLeft.Play("spear"); break;
            }
        }

        /// <summary>
        /// Fisher-Yates shuffle of indices 0..N in place. The default N covers the whole array, and
        /// an empty array is returned unchanged.
        /// </summary>
        private T[] mixFirstN<T>(T[] array, int N = int.MaxValue)
        {
            if (N >= array.Length)
            {
                N = array.Length - 1;
            }
            for (int i = 0; i <= N; i++)
            {
                int index = UnityEngine.Random.Range(i, N + 1);
                T buf = array[i];
                array[i] = array[index];
                array[index] = buf;
            }
            return array;
        }
        /// <summary>
        /// Multiplying by min + 1 makes fight k pick index k from both arrays while k &lt; min.
        /// With min 4, k = 2 gives 10, so A = 10 % 4 = 2 and B = (10 / 4) % 4 = 2.
        /// </summary>
        private Pair<T, U> getSincPair<T, U>(T[] a, U[] b, int index)
        {
            int min = Math.Min(a.Length, b.Length);
            index *= min + 1;
            int shiftA = index % min;
            int shiftB = (index / min) % min;
            return new Pair<T, U>(a[shiftA], b[shiftB]);
        }

        /// <summary>
        /// Joins the localized first and second name at the same index of the two shuffled key
        /// arrays.
        /// </summary>
        private string getEnemyName(int index)
        {
            return TextReplaceController.getTextByKey(knightNames[index]) + ' ' + TextReplaceController.getTextByKey(knightSecondNames[index]);
        }

        private void startSound(SoundIndex i)
        {
            CSoundManager.StartSound(null, audioSorce, AudioClips[(int)i], 0f);
        }
        #endregion
        /// <summary>
        /// "RestartScene" reloads the active scene. Any other name resets the level number first.
        /// </summary>
        public void moveToScene(string scene_name)
        {
             CSoundManager.resetAllVolumes();
            Time.timeScale = 1;
            CSoundManager.buttonClick(null);
            if (scene_name == "RestartScene")
            {
                CSceneManager.Instance.moveToScene(SceneManager.GetActiveScene().name, false);
            } else
            {
                GameController.Current_level_number = 1;
                CSceneManager.Instance.moveToScene(scene_name, false);
            }
        }
        /// <summary>
        /// Saves the current time scale so that pausing during slow motion restores that scale
        /// rather than 1.
        /// </summary>
        public void showInGameMenu(bool b)
        {
            in_game_menu_panel.SetActive(b);
            CSoundManager.SetAllSoundPause(b);
            if (b)
            {
                last_time_scale = Time.timeScale;
                Time.timeScale = 0.0f;
            }
            else
            {
                Time.timeScale = last_time_scale;
            }
        }

        private void LateUpdate()
        {
            // Escape opens the menu only at normal speed, so not during the frozen click wait,
            // slow motion or while the menu is already open.
            if (Input.GetKeyUp(KeyCode.Escape) && Time.timeScale == 1.0f && !in_game_menu_panel.activeSelf)
            {
                showInGameMenu(true);
            }
        }

        public void showSimplePanel(string next_scene)
        {
            GameObject simple_panel = CommonIncludes.getChildGameObject(in_game_menu_panel, "simple_panel");
            CommonIncludes.getChildGameObject(simple_panel, "title").GetComponent<Text>().text = TextReplaceController.getTextByKey(next_scene + "Message");
            simple_panel.SetActive(true);
            CSoundManager.buttonClick(null);
            // Existing listeners are removed so that repeated opens do not stack scene changes on
            // one button.
            CommonIncludes.getChildGameObject(simple_panel, "yes_button").GetComponent<Button>().onClick.RemoveAllListeners();
            CommonIncludes.getChildGameObject(simple_panel, "yes_button").GetComponent<Button>().onClick.AddListener(() =>
            {
                moveToScene(next_scene);
            });
        }
    }
}
