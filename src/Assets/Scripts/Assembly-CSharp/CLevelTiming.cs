/*
 * Tracks level play time, the star medal countdown and the day/night or weather cycle. Each frame
 * Update adds time to the main timer unless the level is paused. Unless the freeze pause is on, it
 * also advances the star timer and the cycle. Outside easy difficulty it drains the gold, then
 * silver, then bronze fill image, lowering the medal and restarting the star timer as each one
 * empties. The cycle alternates two phases whose lengths come from the level config, fading the
 * night tint or a weather icon with coroutines. Other scripts reach it through the static Instance
 * set in OnEnable.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;


namespace game
{
    public class CLevelTiming: MonoBehaviour      
    {
        /// <summary>
        /// Last enabled instance; CLevelResult reads medal and game_main_timer from it.
        /// </summary>
        public static CLevelTiming Instance {get; private set;}

        public GameObject gold_image;
		public GameObject silver_image;
        public GameObject bronze_image;
        public UnityEngine.UI.Image freeze_image;
        public GameObject freeze_icon;
        public GameObject gold_star_image;
        public GameObject silver_star_image;
	    /// <summary>
	    /// Seconds of unpaused play. It keeps running during the freeze pause, unlike the star
	    /// timer.
	    /// </summary>
	    public float game_main_timer {get; private set;}

	    // точки звезд
        private float game_current_timer;
	    private bool freeze_pause;
	    private float gold_timer;
	    private float silver_timer;
	    private float bronze_timer;

	    /// <summary>
	    /// Starts at 3 (gold) and is lowered as the star timers run out.
	    /// </summary>
	    public int medal {get; private set;}

        void OnEnable()
	    {
		    Instance = this;
		    medal = 3;
            day_or_night = true;
	    }

        public ParticleSystem snow_particle;
        public SpriteRenderer darkness;
        public Image day_image;
        public Image night_image;
        public Image drought_image;    
        public Image dust_image;    
        public Image day_timer;
        /// <summary>
        /// True in the day phase, false in the night or weather phase.
        /// </summary>
        private bool day_or_night;
        public GameObject super_sun;
        public GameObject super_dust;  
        private E_WEATHER_TYPE weather_type     = E_WEATHER_TYPE.NONE;
        private ParticleSystem weather_particle = null;
        private float max_day_timer             = 0;
        private float max_night_timer           = 0;
        /// <summary>
        /// Time into the current phase; -1 turns the cycle off.
        /// </summary>
        private float current_daynight_timer    = 0;
	    private bool  isRelaxMode               = false;

        public bool DayOrNight { get {return day_or_night;} }

        /// <summary>
        /// Halo animators of every bonfire, driven through their Night parameter during night
        /// fades.
        /// </summary>
        private List<Animator> FireHalloAnimators = new List<Animator>();
        
        void Start ()
        {
            // Without a level config, none of the setup below runs.
            if (!CLevelConfig.Instance)
                return;
            var fires = FindObjectsOfType<CUniversalObject>();
            foreach (var f in fires) {
                if(f.Name == "bonfire")
                {
                    FireHalloAnimators.Add(f.transform.Find("fire_halo_new").GetComponent<Animator>());
                }
            }
            // info star setting
            gold_timer += CLevelConfig.Instance.Gold_time;
            silver_timer = 80f;
            bronze_timer = 60f;
            // если игровая сложность максимальная, то увеличиваем время на 10%
            if (CProfileManager.Difficulty == DIFFICULTY_NAMES.HARD)
            {
                // On hard difficulty every limit grows by 10%, so an 80 s silver limit becomes 88
                // s.
                gold_timer += gold_timer * 0.1f;
                silver_timer += silver_timer * 0.1f;
                bronze_timer += bronze_timer * 0.1f;
            }

			// при изи сложности просто убираем таймер
	        isRelaxMode = (CProfileManager.Difficulty == DIFFICULTY_NAMES.EASY);


	        // setting next state and day/night for scenes
            weather_type = CLevelConfig.Instance.weather;
            // A zero phase length or no weather type turns the cycle off through the -1 marker.
            if (CLevelConfig.Instance.day_time == 0 || 
                CLevelConfig.Instance.weather_time == 0 || 
                weather_type == E_WEATHER_TYPE.NONE)
            {
                current_daynight_timer = -1;
                return;
            }

            // day&night
            max_day_timer += CLevelConfig.Instance.day_time;
            max_night_timer += CLevelConfig.Instance.weather_time;

            // A negative day_time starts the level in the second phase. Its absolute value becomes
            // the day length, and enableWeather(true) runs before the flag switches to night.
            if (max_day_timer < 0) {
                max_day_timer = -max_day_timer;
                enableWeather(day_or_night);
                day_or_night = false;
            }
            else
                day_or_night = true;

			// using weather type
            switch (weather_type) {
                case E_WEATHER_TYPE.DROUGHT:
                    weather_particle = super_sun.GetComponent<ParticleSystem>();
                    break;
                case E_WEATHER_TYPE.DUST:
                    weather_particle = super_dust.GetComponent<ParticleSystem>();
                    break;
                default:
                    break;
            }
        }
        
        
        void Update ()
        {
            // A level pause stops every timer, including game_main_timer.
            if (CLevelController.Instance.game_pause)
                return;

            game_main_timer += Time.deltaTime;
            // timer by star
            if (freeze_pause)
                return;
            game_current_timer += Time.deltaTime;
            // day/night
            updateDayNight();


			// если включен easy то выходим
			if (isRelaxMode) 
				return;

            // star's timer
            if (gold_image.activeSelf) {
                // Fraction of the star left. With gold_timer 120 and 30 s elapsed, the fill is
                // 0.75.
                float val = (gold_timer - game_current_timer) / gold_timer;
                // paint
                if (val <= 0)
                {
                    gold_image.SetActive(false);
                    gold_star_image.GetComponent<Animator>().Play("fall", -1, 0);
                    medal = 2;
                    game_current_timer = 0;
                }
                else
                    gold_image.GetComponent<Image>().fillAmount = val;
            }
            else if (silver_image.activeSelf) {
                float val = (silver_timer - game_current_timer) / silver_timer;
                // paint          
                if (val <= 0) {
                    silver_image.SetActive(false);
                    silver_star_image.GetComponent<Animator>().Play("fall", -1, 0);
                    medal = 1;
                    game_current_timer = 0;
                }
                else
                    silver_image.GetComponent<Image>().fillAmount = val;
            }
            else if (bronze_image.activeSelf) {
                float val = (bronze_timer - game_current_timer) / bronze_timer;
                // paint          
                if (val <= 0) { // все выпали
                    bronze_image.SetActive(false);
                    medal = 1;
                    game_current_timer = 0;
                }
                else
                    bronze_image.GetComponent<Image>().fillAmount = val;
            }
        }

        /// <summary>
        /// Turns the freeze of the star timer and the cycle on or off. Repeating the current value
        /// returns early, so the 1 s overlay fade only starts on a real change.
        /// </summary>
        public void setFreezePause(bool b) 
        {
            if (freeze_pause == b) // no changes
                return;

            freeze_pause = b;
            float start = b ? 0 : 1;
            float finish = b ? 1 : 0;
            StartCoroutine(
                CommonIncludes.universalTimeLerp(start, finish, 1f, delegate(float v) {
                    freeze_image.color = new Color(1,1,1,v);
            }));
            freeze_icon.SetActive(b);
        }

        private void updateDayNight() 
        {
            if (current_daynight_timer < 0)
                return;

            current_daynight_timer += Time.deltaTime;
            
            // At the end of a phase, enableWeather receives the phase that is ending. Leaving day
            // turns the effect on, and leaving night turns it off.
            float max_val = day_or_night ? max_day_timer : max_night_timer;
            if (current_daynight_timer >= max_val) {
                enableWeather(day_or_night);
                day_or_night = !day_or_night;
                current_daynight_timer = 0;
            }
            
            // Shows how far the current phase has run, from 0 to 1.
            day_timer.fillAmount = current_daynight_timer / max_val;
        }

        private void enableWeather(bool b) 
        {

            // Stops every coroutine on this object, including a running freeze fade, so only this
            // 3 s transition runs.
            StopAllCoroutines();
            // enable or disable weather perticle system
            if (weather_type != E_WEATHER_TYPE.NIGHT) { 
                if (weather_particle)
                {
                    if (b)
                        weather_particle.Play();
                    else
                        weather_particle.Stop();
                }

                CUniversalObject.setWeatherEffect(weather_type, b);

                var weather_icon = weather_type == E_WEATHER_TYPE.DROUGHT ? drought_image : dust_image;
                float start = b ? 0 : 1;
                float finish = b ? 1 : 0;
                StartCoroutine(CommonIncludes.universalTimeLerp(start, finish, 3f, delegate(float v) {
                    DayToWeatherStep(v, weather_icon);
                }));
            } else // day <-> night
            {
                float start = b ? 0 : 1;
                float finish = b ? 1 : 0;
                StartCoroutine(CommonIncludes.universalTimeLerp(start, finish, 3f, delegate(float v) {
                    DayToNightStep(v);
                }));
            }
        }

        private void DayToNightStep(float v) 
        {
            Color night_color = new Color(0.625f, 0.625f, 1, 1);
            night_image.color = new Color(1,1,1,v);
            // At v = 1 the darkness sprite is tinted (0.625, 0.625, 1); at v = 0 it is white.
            darkness.color = Color.Lerp(Color.white, night_color, v);
            foreach (var fa in FireHalloAnimators) {
                fa.SetFloat("Night", v);
            }
        }

        private void DayToWeatherStep(float v, Image icon) 
        {
            icon.color = new Color(1,1,1,v);
        }

        /// <summary>
        /// Goes back to the start of the day phase and fades the weather effect off.
        /// </summary>
        public void resetWeather() 
        {
            day_or_night = true;
            current_daynight_timer = 0;
            enableWeather(false);
        }

        public void addGoldTimer(float inc_time) 
        {
            gold_timer += inc_time;
        }

        public void addDayNightTimers(float _day, float _night) 
        {
            max_day_timer += _day;
            max_night_timer += _night;
        }

        public float getSecondToNextNight()
        {
            // Seconds until the next night starts: the rest of the day, or during night the rest
            // of the night plus a full day. With day 60, night 30 and 10 s into night, this gives
            // 30 + 60 - 10 = 80.
            return (day_or_night ? 0 : max_night_timer) + max_day_timer - current_daynight_timer;
        }
    }
}
