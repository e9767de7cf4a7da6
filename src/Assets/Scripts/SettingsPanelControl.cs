/*
 * Binds the settings panel's sliders and toggles to profile properties, applies them live, and
 * saves them when the panel closes. Volumes are stored as integers 0–100 and shown as 0–1 slider
 * values; flags are stored as 0 or 1. Two guard flags, isLoaded and isChangeVideoMode, suppress
 * reactions while code itself is assigning control values. The full-screen toggle is kept in step
 * with the real screen state every frame.
 */
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class SettingsPanelControl : MonoBehaviour
    {
        public Slider soundSlider;
        public Slider misucSlider;
        public Toggle cursorButton;
        public Toggle full_screen_button;
        public Toggle hints_button;
        public GameObject warningPanel;
        
        /// <summary>
        /// False during loadSettings so change handlers that call applySettings while values are
        /// being assigned return early on half-loaded values.
        /// </summary>
        private bool isLoaded = false;
        /// <summary>
        /// False while code is setting the full-screen toggle, so changeVideoMode ignores those
        /// programmatic changes.
        /// </summary>
        private bool isChangeVideoMode = false;

        // Use this for initialization
        void Start()
        {
            loadSettings();
        }

        void OnEnable()
        {
            isChangeVideoMode = false;
            full_screen_button.isOn = CScreenResolutionController.Instance.IsFullScreen;
            isChangeVideoMode = true;
        }

        void OnDisable()
        {
            saveSettings();
        }

        void LateUpdate()
        {
            if (!isChangeVideoMode)
                return;

            // Re-syncs the toggle if the screen mode changed by any other route.
            if (full_screen_button.isOn != CScreenResolutionController.Instance.IsFullScreen)
            {
                full_screen_button.isOn = CScreenResolutionController.Instance.IsFullScreen;
            }
        }

        public void loadSettings()
        {
            isLoaded = false;
            // Stored 0–100 becomes 0–1, e.g. 75 → 0.75.
            soundSlider.value = CProfileManager.getProperty("sound_volume") / 100.0f;
            misucSlider.value = CProfileManager.getProperty("music_volume") / 100.0f;
            // Any nonzero stored value counts as on.
            cursorButton.isOn = CProfileManager.getProperty("isSystemCursor") == 0 ? false : true;
            hints_button.isOn = CProfileManager.getProperty("isShowHint") == 0 ? false : true;
            isLoaded = true;
            applySettings();
        }

        public void applySettings()
        {
            if (!isLoaded)
                return;

            CSoundManager.setMusicVolume(misucSlider.value);
            CSoundManager.setSoundVolume(soundSlider.value);
            GameController.setSystemCursor(cursorButton.isOn);
            // Turning hints off marks every tutorial complete; turning them back on does not undo
            // that.
            if (!hints_button.isOn)
                allHintOff();
        }

        public void playExampleSound()
        {
            // Skips while already playing, so repeated slider moves don't restart the sample.
            if (!gameObject.GetComponent<AudioSource>().isPlaying)
            {
                gameObject.GetComponent<AudioSource>().volume = soundSlider.value;
                gameObject.GetComponent<AudioSource>().Play();
            }
        }

        public void saveSettings()
        {
            // Casting truncates, e.g. 0.756 → 75.
            CProfileManager.setProperty("sound_volume", (int)(soundSlider.value * 100));
            CProfileManager.setProperty("music_volume", (int)(misucSlider.value * 100));
            CProfileManager.setProperty("isSystemCursor", cursorButton.isOn ? 1 : 0);
            CProfileManager.setProperty("isShowHint", hints_button.isOn ? 1 : 0);
            CProfileManager.saveProfile();
        }

        public void changeVideoMode()
        {
            if (!isChangeVideoMode)
                return;

            // Cleared so the toggle reset below cannot re-enter this method.
            isChangeVideoMode = false;
            CScreenResolutionController controller = CScreenResolutionController.Instance;
            // When windowed mode is unavailable the warning is shown and the toggle forced back on
            // instead of changing mode.
            if (controller.IsFailWindowed)
            {
                warningPanel.SetActive(true);
                full_screen_button.isOn = true;
            }
            else
            {
                controller.IsFullScreen = full_screen_button.isOn;
            }

            isChangeVideoMode = true;
        }

        void allHintOff()
        {
            TutorialEntry[] tutorEntrys = GameObject.FindObjectsOfType<TutorialEntry>();
            foreach (TutorialEntry te in tutorEntrys)
            {
                te.setComplete();
            }
        }
    }
}
