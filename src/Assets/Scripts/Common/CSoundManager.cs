/*
 * Keeps one audio object alive across scene loads. It plays per-scene background music on two
 * sources, crossfades a soft and a hard track for cartoon scenes, and plays button clicks and
 * timed effects. The static volume fields hold the current effect and music levels; they are
 * refreshed from the profile after every scene load and applied when sources start.
 * OnLevelWasLoaded only raises a flag, and the next Update reloads volumes and calls
 * startSceneMusic. That method picks clips by scene name or level config, and
 * setOrContinueAudioClip restarts a source only if its clip changed or it stopped. The fades run
 * as coroutines on this instance, so every StopAllCoroutines call here cuts a running fade short.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace game
{
    public class CSoundManager : MonoBehaviour
    {
        /// <summary>
        /// Effect level in 0..1, read when a click or effect starts; the profile stores it as a
        /// percentage.
        /// </summary>
        public static float soundVolume = 1f;
        public static float musicVolume = 1f;
        /// <summary>
        /// First instance to wake; any later copy destroys its whole GameObject in Awake.
        /// </summary>
        private static CSoundManager Instance;

        //main sounds
        [SerializeField] AudioClip main_menu, map, cartoon_soft, cartoon_hard;
        /// <summary>
        /// Indexed by the level music enum value minus one, so enum value 1 plays element 0.
        /// </summary>
        [SerializeField] public List<AudioClip> levelsSounds;
        /// <summary>
        /// Main music source, taken from an AudioSource already on this GameObject; in cartoon
        /// scenes it carries the soft track.
        /// </summary>
        private AudioSource innerAudio;

        //button clicks
        [SerializeField] private AudioClip buttonClickClip, buttonHitClip;
        private AudioSource buttonClickSource;

        //single sounds
        private AudioSource ambient;


        /// <summary>
        /// Set on scene load and consumed by the next Update, so music starts one frame after the
        /// load callback.
        /// </summary>
        private bool isDelayedStart = false;
        private void Awake()
        {
            if (Instance == null)
            {
                // Only the first instance persists across scenes, and the sources added below
                // persist with it.
                DontDestroyOnLoad(gameObject);
                Instance = this;
                innerAudio = GetComponent<AudioSource>();

                // Extra sources are added at runtime so clicks and a second music layer play
                // alongside innerAudio without interrupting it.
                buttonClickSource = gameObject.AddComponent<AudioSource>();
                buttonClickSource.clip = buttonClickClip;
                buttonClickSource.playOnAwake = false;

                ambient = gameObject.AddComponent<AudioSource>();
                ambient.playOnAwake = false;
                // The second music layer loops, like background music, until stopped or its clip
                // is replaced.
                ambient.loop = true;
            }
            else if (Instance != this)
                Destroy(gameObject);
        }

        public static void setSoundVolume(float v)
        {
            // Only stores the value; sources already playing keep their volume until
            // SetAllSoundVolume or their next play call.
            soundVolume = v;
        }

        public static void setMusicVolume(float v)
        {
            musicVolume = v;
            // Unity's bool conversion, so a destroyed instance also counts as absent.
            if (!!Instance)
            {
                Instance.innerAudio.volume = v;
                Instance.ambient.volume = v;
                // Stops any running cartoon fade so it cannot overwrite the new volume on later
                // frames; this also stops stopSoundAfter coroutines that were started with this
                // manager as sender.
                Instance.StopAllCoroutines();
            }
        }

        public static void resetAllVolumes()
        {
            // Profile percentages become fractions, e.g. 75 gives 0.75.
            setSoundVolume(CProfileManager.getProperty("sound_volume") / 100f);
            setMusicVolume(CProfileManager.getProperty("music_volume") / 100f);
        }

        public static void SetAllSoundPause(bool b)
        {
            // The manager's own GameObject is excluded, so music and click sources keep playing
            // while effects pause.
            GameObject gObj = !!Instance ? Instance.gameObject : null;
            AudioSource[] sounds = FindObjectsOfType<AudioSource>();
            foreach (AudioSource sound in sounds)
            {
                // Every other source found in the loaded scenes is paused or resumed.
                if (sound.gameObject != gObj)
                {
                    if (b)
                        sound.Pause();
                    else
                        sound.UnPause();
                }
            }
        }

        public static void SetAllSoundVolume()
        {
            GameObject gObj = !!Instance ? Instance.gameObject : null;
            AudioSource[] sounds = FindObjectsOfType<AudioSource>();
            foreach (AudioSource sound in sounds)
            {
                if (sound.gameObject != gObj)
                {
                    // Effect sources get the shared effect level; music sources on the manager
                    // keep the music level.
                    sound.volume = soundVolume;
                }
            }
        }

        private void OnLevelWasLoaded(int level)
        {
            isDelayedStart = true;
            // Ends fades from the previous scene before the delayed restart in Update.
            StopAllCoroutines();
        }

        void Update()
        {
            if (isDelayedStart == false)
                return;

            isDelayedStart = false;

            // Without a profile, both volumes keep their current values.
            if (CProfileManager.isExist())
            {
                soundVolume = CProfileManager.getProperty("sound_volume") / 100f;
                musicVolume = CProfileManager.getProperty("music_volume") / 100f;
            }
            // Called once per scene load, one frame after the load.
            startSceneMusic();
        }

        public static void stopSceneMusic()
        {
            // ambient is only stopped when innerAudio exists.
            if (Instance.innerAudio == null) return;
            Instance.innerAudio.Stop();

            if (Instance.ambient == null) return;
            Instance.ambient.Stop();
        }

        //New music manager
        public static void startSceneMusic()
        {
            if (!Instance)
                return;

            if (Instance.innerAudio == null) return;

            AudioClip innerClip = null;
            AudioClip ambientClip = null;

            // The scene name chooses the clips; scenes not listed keep innerClip null and fall
            // through to the fallbacks below.
            string scene = SceneManager.GetActiveScene().name;
            MonoBehaviour.print("Start Scene: " + scene + "   music");
            if (scene == "MainMenuScene")
            {
                innerClip = Instance.main_menu;
            }
            else if (scene == "MapScene")
            {
                innerClip = Instance.map;
            }
            else if (scene == "LoadingScene")
            { 
                // Keeps the clips already set, so setOrContinueAudioClip sees them still playing
                // and the music runs on through loading.
                innerClip = Instance.innerAudio.clip;
                ambientClip = Instance.ambient.clip;
            }
            else if (scene == "LogoScene")
            {
                // Mutes both levels; innerClip stays null, so the main menu clip is started at
                // volume 0 unless a level config exists.
                setSoundVolume(0f);
                setMusicVolume(0f);
            }
            else if (scene.Contains("artoon"))
            {
                // Scenes whose names contain this text leave music untouched; startCartuneSoftPlay
                // drives their playback.
                return;
            }

            // A level config in the scene overrides any clip chosen by scene name.
            if (CLevelConfig.Instance)
            {
                LEVEL_MUSIC_TYPE ctype = CLevelConfig.Instance.music;
                // E.g. a music value of 3 gives index 2.
                int idx = (int)ctype - 1 ;
                innerClip = Instance.levelsSounds[idx];
            }
            else if (scene == "LoadingScene")
            {
                innerClip = Instance.innerAudio.clip;
                ambientClip = Instance.ambient.clip;
            }
            else if (innerClip == null)
            {
                // Fallback for any other scene without a level config.
                innerClip = Instance.main_menu;
            }

            // Both layers use the music level; outside the loading scene ambientClip is null, so
            // ambient is stopped.
            setOrContinueAudioClip(Instance.innerAudio, innerClip, musicVolume);
            setOrContinueAudioClip(Instance.ambient, ambientClip, musicVolume);
        }

        private static void setOrContinueAudioClip(AudioSource audioSorce, AudioClip newClip, float volume)
        {
            // A source already playing the same clip keeps its position and also its current
            // volume.
            if (audioSorce.clip != newClip || !audioSorce.isPlaying)
            {
                audioSorce.volume = volume;
                audioSorce.Stop();
                // A null clip only stops the source and leaves its old clip assigned.
                if (newClip != null)
                {
                    audioSorce.clip = newClip;
                    audioSorce.Play();
                }
            }
        }


        //Cartune sound manager
        public static void startCartuneSoftPlay(bool isSoft)
        {
            if (!Instance)
                return;

            // With both cartoon clips already loaded, only the crossfade changes, and playback
            // keeps its position.
            if (Instance.innerAudio.clip == Instance.cartoon_soft
                && Instance.ambient.clip == Instance.cartoon_hard)
            {
                setCartuneSoftPlay(isSoft);
                return;
            }

            // Both tracks restart together so they stay in sync for later crossfades.
            Instance.innerAudio.Stop();
            Instance.ambient.Stop();

            Instance.innerAudio.clip = Instance.cartoon_soft;
            Instance.ambient.clip = Instance.cartoon_hard;

            Instance.innerAudio.Play();
            Instance.ambient.Play();

            // Fades in whichever layer isSoft selects.
            Instance.StartCoroutine(cartuneStart(isSoft));
        }

        private static IEnumerator cartuneStart(bool isSoft)
        {
            // Both layers start silent; only the chosen one fades in, and the other stays at 0.
            Instance.ambient.volume = 0f;
            Instance.innerAudio.volume = 0f;
            // Each frame adds 0.005, so the fade takes 200 frames, about 3.3 s at 60 fps.
            for (float t = 0; t < 1f; t += 0.005f)
            {
                float v = Mathf.Lerp(0f, musicVolume, t);
                if (isSoft)
                    Instance.innerAudio.volume = v;
                else
                    Instance.ambient.volume = v;
                yield return null;
            }

            // Sets the exact level, because the loop ends just short of t = 1.
            if (isSoft)
                Instance.innerAudio.volume = musicVolume;
            else
                Instance.ambient.volume = musicVolume;
        }

        public static void setCartuneSoftPlay(bool isSoft)
        {
            if (!Instance)
                return;

            // Stops the previous fade so two fades do not fight over the same volumes.
            Instance.StopAllCoroutines();
            if (isSoft)
                Instance.StartCoroutine(cartuneToSoft());
            else
                Instance.StartCoroutine(cartuneToHard());
        }

        private static IEnumerator cartuneToSoft()
        {
            // Starts t at innerAudio's current share, so a fade resumes where it is; e.g. inner
            // 0.25 with music 0.5 gives t = 0.5 and 100 frames left. The two volumes always sum to
            // musicVolume.
            for (float t = Instance.innerAudio.volume / musicVolume; t < 1f; t += 0.005f)
            {
                float v = Mathf.Lerp(0f, musicVolume, t);
                Instance.innerAudio.volume = v;
                Instance.ambient.volume = musicVolume - v;
                yield return null;
            }

            Instance.innerAudio.volume = musicVolume;
            Instance.ambient.volume = 0f;
        }

        private static IEnumerator cartuneToHard()
        {
            // Same as cartuneToSoft, but t falls toward 0 so ambient ends at full level.
            for (float t = Instance.innerAudio.volume / musicVolume; t > 0f; t -= 0.005f)
            {
                float v = Mathf.Lerp(0f, musicVolume, t);
                Instance.innerAudio.volume = v;
                Instance.ambient.volume = musicVolume - v;
                yield return null;
            }

            Instance.innerAudio.volume = 0f;
            Instance.ambient.volume = musicVolume;
        }

        //Single actions
        public static void buttonClick(AudioClip _sound = null)
        {
            if (!Instance)
                return;

            // A null argument falls back to the default click clip.
            if (_sound)
                Instance.buttonClickSource.clip = _sound;
            else
                Instance.buttonClickSource.clip = Instance.buttonClickClip;
            // The volume is set on every click, so a changed effect level applies immediately.
            Instance.buttonClickSource.volume = soundVolume;
            Instance.buttonClickSource.Play();
        }

        public static void buttonHit(AudioClip _sound = null)
        {
            // Shares the click source, so a hit cuts off a click still playing.
            buttonClick(_sound);
        }

        // New sound play method
        public static void StartSound(MonoBehaviour sender, AudioSource audioSorce, AudioClip clip, float time = 0)
        {
            if (!clip)
                return;

            audioSorce.Stop();
            audioSorce.clip = clip;
            audioSorce.volume = soundVolume;

            // Counts whole clip lengths that fit in time; e.g. time 5 with a 2 s clip gives 2
            // loops, stopped after 4 s.
            int countOfLoop = (int)(time / clip.length);
            // Zero or one fit, including the default time 0, plays the clip once without looping.
            if (countOfLoop <= 1)
            {
                audioSorce.loop = false;
                audioSorce.Play();
                return;
            }
            audioSorce.loop = true;
            audioSorce.Play();
            // The stop timer runs on sender, so it lives and dies with that object's coroutines.
            sender.StartCoroutine(stopSoundAfter(countOfLoop * clip.length, audioSorce));
        }

        private static IEnumerator stopSoundAfter(float second, AudioSource audioSorce)
        {
            yield return new WaitForSeconds(second);
            audioSorce.Stop();
        }
    }
} // namespace game
