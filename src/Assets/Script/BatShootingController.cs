/*
 * Runs one bat-shooting minigame level. Awake picks a ShootingSettings entry from the level
 * number, sets up the dialog, background and bats, and freezes time until firstClick resumes it.
 * Update then counts down the level clock, aims the staff at the mouse, and ends the level when
 * the clock runs out or every bat reports complete; showResults then writes best scores into the
 * profile. shot launches one bullet at a time through bulletMove, and the shooting_disable flag is
 * cleared again only in stopBulletMove. Bats receive this controller through config, and addScore
 * is public so points can be credited with a floating label.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace game
{
    /// <summary>
    /// One level variant; Awake selects an entry by level number and copies its fields into the
    /// dialog, the level timer and the background.
    /// </summary>
    [System.Serializable]
    public class ShootingSettings
    {
        public string DialogString;
        public int LevelTimer;
        public List<Sprite> PersSprites;
        public Sprite Bg;
    }

    public class BatShootingController : MonoBehaviour
    {
        public List<ShootingSettings> Settings;

        public Image BackgroundImage;

        /// <summary>
        /// Seconds counted since the level clock began; it only advances after firstClick and is
        /// compared against level_timer for both the fill bar and the end of the level.
        /// </summary>
        private float elapsed_level_timer = 0;
        public Image timer_image;
        public Text score_text;

        public List<Bat> bats;

        public RectTransform shooting_zone;
        public GameObject staff;
        public GameObject bullet;
        private RectTransform staff_rect;
        private RectTransform bullet_rect;
        private Collider2D bullet_collider;

        public float bullet_speed = 10;
        private float current_upd_timer = 0;

        public GameObject start_bullet_pos;

        public CIncomeText incomeTextPrefrab;
        public Transform incomeParent;

        public GameObject result_panel;
        public GameObject in_game_menu_panel;

        private GameObject staff_aura;

        private bool is_mouse_over_zone;
        private bool shooting_disable;
        /// <summary>
        /// Overwritten in Awake from the chosen settings, then set to -1 once the level ends so the
        /// countdown block in Update never runs again.
        /// </summary>
        private float level_timer = 60;
        public float shot_CD = 2.0f;
        public float upd_fly_timer = 12.0f;

        private int score_count = 0;

        private AudioSource audioSource;
        /// <summary>
        /// Gate for Update: nothing runs until firstClick sets it, while Time.timeScale is still 0
        /// from Awake.
        /// </summary>
        private bool click_to_continue = false;

        /// <summary>
        /// Starts play by restoring normal time scale, switching to the attack cursor and showing
        /// the staff aura and stars. staff_aura is looked up in Start, so this must be called after
        /// Start has run.
        /// </summary>
        public void firstClick()
        {
            click_to_continue = true;
            Time.timeScale = 1.0f;
            GameController.setCursor(CURSOR_TYPE.ATTACK_CURSOR);
            staff_aura.SetActive(true);
            CommonIncludes.getChildGameObject(staff, "stars").SetActive(true);
        }

        void Awake()
        {
            // Only the last two digits pick the variant: level 203 gives index 3 and Settings[2].
            // An index of 0 or below, or exactly one past the list (level 4 with three settings),
            // falls back to the first entry.
            var index = GameController.Current_level_number % 100;
            if (index <= 0 || index == Settings.Count + 1)
            {
                index = 1;
            }
            var setting = Settings[index - 1];
            level_timer = setting.LevelTimer;

            var dialog = gameObject.GetComponent<CDialog>();
            dialog.strings_key = setting.DialogString;
            dialog.persSprites = setting.PersSprites.ToArray();

            BackgroundImage.sprite = setting.Bg;
            // Time stays frozen until firstClick; each bat is configured here and gets a random
            // start pause of 1 to 4 seconds.
            Time.timeScale = 0;
            foreach (var b in bats)
            {
                b.config(this);
                b.start_pause_timer = Random.Range(1f, 4f);
            }
        }

        // Use this for initialization
        void Start()
        {
            staff_rect = staff.GetComponent<RectTransform>();
            // The aura is found by child name and is hidden while a bullet is in flight.
            staff_aura = CommonIncludes.getChildGameObject(staff, "aura");

            bullet_rect = bullet.GetComponent<RectTransform>();
            bullet_collider = bullet.GetComponent<Collider2D>();

            audioSource = gameObject.GetComponent<AudioSource>();
            audioSource.volume = CSoundManager.soundVolume;
        }

        public void mouseEnterZone()
        {
            is_mouse_over_zone = true;
        }

        public void mouseExitZone()
        {
            is_mouse_over_zone = false;
        }

        void LateUpdate()
        {
            // Escape only opens the menu; closing it is left to showInGameMenu(false).
            if (Input.GetKeyUp(KeyCode.Escape)) // ESC
            {
                if (!in_game_menu_panel.activeSelf)
                {
                    showInGameMenu(true);
                }
            }
        }

        void Update()
        {
            if (!click_to_continue)
                return;

            updateFlyTimer();
            if (level_timer > 0)
            {
                elapsed_level_timer += Time.deltaTime;
                // The fill goes from 1 down to 0; with a 60 second timer and 15 seconds elapsed it
                // is 0.75.
                timer_image.fillAmount = (level_timer - elapsed_level_timer) / level_timer;

                var some_bat_active = false;
                foreach (var b in bats)
                {
                    if (!b.isComplete())
                    {
                        some_bat_active = true;
                    }
                }
                // The flag passed to showResults is true when the clock ran out with at least one
                // bat not complete, and false when every bat is complete.
                if (elapsed_level_timer > level_timer // finished clock
                    || !some_bat_active) // or all bats is down!!!
                {
                    // Ends the level only once: the menu button is hidden, fireworks are shown,
                    // and results appear after 1.5 seconds. The return skips staff rotation on
                    // this frame.
                    level_timer = -1;
                    CommonIncludes.getChildGameObject(gameObject, "MenuButton").SetActive(false);
                    CommonIncludes.getChildGameObject(gameObject, "fireworks").SetActive(true);
                    StartCoroutine(CommonIncludes.doAfterSeconds(1.5f, delegate
                     {
                         showResults(some_bat_active);
                     }));
                    return;
                }
            }

            if (is_mouse_over_zone)
            {
                updateStaffRotation();
            }
        }

        void updateFlyTimer()
        {
            current_upd_timer += Time.deltaTime;
            // Every upd_fly_timer seconds (12 by default) each bat gets updateFlyTimer(-0.5f); the
            // counter restarts at zero rather than carrying over the overshoot.
            if (current_upd_timer > upd_fly_timer)
            {
                current_upd_timer = 0;
                foreach (var it in bats)
                {
                    it.updateFlyTimer(-0.5f);
                }
            }
        }

        void updateStaffRotation()
        {
            Vector3 mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            // Turns the staff about z toward the mouse's world position, adding a fixed 90 degree
            // offset to the helper's angle.
            staff.transform.eulerAngles = new Vector3(0, 0, CommonIncludes.AngleBetweenVector2(mousePosition, staff.transform.position) + 90);
        }

        public void shot()
        {
            // Only one bullet can be in flight; this flag is cleared in stopBulletMove when the
            // bullet leaves the zone or hits a bat.
            if (shooting_disable)
            {
                return;
            }

            shooting_disable = true;

            audioSource.Play();
            StartCoroutine(bulletMove());
            // Plays a short squash of the staff: the delegate receives the lerped value between 1
            // and 0.9 and applies it to the vertical scale.
            StartCoroutine(CommonIncludes.universalPingPongLerp(1,
                                                    0.9f,
                                                    0.25f,
                                                    true, delegate (float v)
                                                    { staff_rect.localScale = new Vector3(1, v, 1); }));
            staff_aura.SetActive(false);
        }

        IEnumerator bulletMove()
        {
            // The bullet restarts at the muzzle point but keeps its own z, so its depth stays
            // unchanged.
            Vector3 from_pos = start_bullet_pos.transform.position;
            bullet.transform.position = new Vector3(from_pos.x, from_pos.y, bullet.transform.position.z);
            bullet.SetActive(true);

            // Direction is sampled once from the mouse at fire time, so moving the mouse
            // afterwards doesn't steer the bullet.
            Vector3 to_pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            to_pos.z = bullet.transform.position.z;
            Vector3 normalizeDirection = (to_pos - bullet.transform.position).normalized;
            float dist = Vector3.Distance(from_pos, to_pos);

            // Flight continues while the bullet's anchored position lies inside the shooting zone
            // rect. Each frame the bullet steps bullet_speed units per second, and every bat is
            // asked in order for a collision; the first hit stops the bullet.
            while (shooting_zone.rect.Contains(bullet_rect.anchoredPosition))
            {
                bullet.transform.position += normalizeDirection * bullet_speed * Time.deltaTime;
                for (int i = 0; i < bats.Count; i++)
                {
                    if (bats[i].searchCollision(bullet_collider.bounds))
                    {
                        stopBulletMove();
                        yield break;
                    }
                }
                yield return new WaitForEndOfFrame();
            }
            stopBulletMove();
        }

        /// <summary>
        /// Single exit point for a shot: hides the bullet, shows the aura again and re-enables
        /// shooting.
        /// </summary>
        void stopBulletMove()
        {
            bullet.SetActive(false);
            staff_aura.SetActive(true);
            shooting_disable = false;
        }

        public void addScore(int points, Vector2 pos)
        {
            // Adds the points to the total, refreshes the label, and spawns a floating "+points"
            // text at pos under incomeParent.
            score_count += points;
            score_text.text = score_count.ToString();
            var incometext = Instantiate(incomeTextPrefrab);
            incometext.transform.SetParent(incomeParent);
            StartCoroutine(incometext.Show(points, null, pos, false, "+"));
        }

        public void moveToScene(string scene_name)
        {
            // Restores time scale and cursor first, because both the menu and the intro leave time
            // frozen.
            Time.timeScale = 1;
            GameController.setCursor(CURSOR_TYPE.GAME_CURSOR);
            CSoundManager.buttonClick();

            // RestartScene is a special name that reloads whichever scene is currently active.
            if (scene_name == "RestartScene")
            {
                CSceneManager.Instance.moveToScene(SceneManager.GetActiveScene().name, false);
            }
            else
            {
                CSceneManager.Instance.moveToScene(scene_name, false);
            }
        }

        public void showInGameMenu(bool b)
        {
            // Opening pauses time and all sounds and hides the staff; closing reverses each step.
            // The sound volume is re-read from CSoundManager in both cases.
            in_game_menu_panel.SetActive(b);
            CSoundManager.SetAllSoundPause(b);
            staff.SetActive(!b);
            GameController.setCursor(b ? CURSOR_TYPE.MENU_CURSOR : CURSOR_TYPE.NONE);
            Time.timeScale = b ? 0 : 1;
            audioSource.volume = CSoundManager.soundVolume;
        }

        public void showSimplePanel(string next_scene)
        {
            var panel = CommonIncludes.getChildGameObject(in_game_menu_panel, "simple_panel");
            var title = CommonIncludes.getChildGameObject(panel, "title").GetComponent<Text>();
            title.text = TextReplaceController.getTextByKey(next_scene + "Message");
            panel.SetActive(true);
            CSoundManager.buttonClick();

            var yesButton = CommonIncludes.getChildGameObject(panel, "yes_button").GetComponent<Button>();
            // Listeners are cleared first so that repeated openings don't stack several scene
            // changes on one click.
            yesButton.onClick.RemoveAllListeners();
            yesButton.onClick.AddListener(delegate
            {
                moveToScene(next_scene);
            });
        }

        void showResults(bool win)
        {
            // Bats are hidden before the result panel appears; their down_bag_count and
            // down_bat_count are still summed below.
            bats.ForEach(delegate (Bat b)
            {
                b.gameObject.SetActive(false);
            });

            CommonIncludes.getChildGameObject(result_panel, "result_score_count").GetComponent<Text>().text = TextReplaceController.getTextWithParameter("Total", score_count);
            CommonIncludes.getChildGameObject(result_panel, "title").GetComponent<Text>().text = TextReplaceController.getTextByKey(win ? "Level_Complete" : "Level_Defeat");
            result_panel.SetActive(true);

            GameController.setCursor(CURSOR_TYPE.GAME_CURSOR);

            int bag_count = 0;
            int bat_count = 0;

            bats.ForEach(delegate (Bat b)
            {
                bag_count += b.down_bag_count;
                bat_count += b.down_bat_count;
            });

            // Profile keys use the full level number, not the two-digit index from Awake.
            // full_game_total grows only by the improvement: a best of 120 beaten by 150 adds 30.
            var lvl = GameController.Current_level_number;
            var old_score = CProfileManager.getProperty("level" + lvl + "_best_total");
            if (old_score < score_count)
            {
                CProfileManager.setProperty("level" + lvl + "_best_total", score_count);
                CProfileManager.setProperty("full_game_total", CProfileManager.getProperty("full_game_total") + Mathf.Abs(old_score - score_count));
            }

            var old_count = CProfileManager.getProperty("level" + lvl + "_best_bat");
            if (old_count < bat_count)
            {
                CProfileManager.setProperty("level" + lvl + "_best_bat", bat_count);
            }

            old_count = CProfileManager.getProperty("level" + lvl + "_best_bag");
            if (old_count < bag_count)
            {
                CProfileManager.setProperty("level" + lvl + "_best_bag", bag_count);
            }

            // complete_count and award27_ are updated on every result, win or defeat, and
            // saveProfile persists all changes at the end.
            CProfileManager.setProperty("level" + lvl + "_complete_count", CProfileManager.getProperty("level" + lvl + "_complete_count") + 1);
            CProfileManager.setProperty("award27_", CProfileManager.getProperty("award27_") + bat_count);

            CProfileManager.saveProfile();
        }
    }
}
