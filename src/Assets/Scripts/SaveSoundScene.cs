/*
 * Lists bundled melodies as clickable rows, previews them on this object's AudioSource, and copies
 * a chosen track as an mp3 into a folder under the user's Music directory. Start clones the first
 * row once per extra clip and names each row by its clip index; playButtonClick and copyFile later
 * parse that name from the clicked button's parent, so buttons must sit directly under their row.
 * lastImage tracks the one button showing the stop sprite so only one row ever looks active.
 * Enabling the screen pauses scene music and disabling restores it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.IO;
using System;

namespace game
{
    public class SaveSoundScene : MonoBehaviour
    {
        /// <summary>
        /// Relative path, so it resolves against the process's current directory, which
        /// TextReplaceController.Awake sets to the executable's folder.
        /// </summary>
        public string resource_path = "assets/music";
        public Sprite play_sprite;
        public Sprite stop_sprite;
        public Sprite dark_line_sprite;
        public Sprite light_line_sprite;
        public List<AudioClip> melodies;
        public List<GameObject> melody_rows;
        public GameObject save_text;

        private AudioSource audio_source;
        /// <summary>
        /// The Image of the button currently showing stop_sprite, or null when nothing is playing.
        /// </summary>
        private Image lastImage;
        private string document_path;

        void Start()
        {
            document_path = Environment.GetFolderPath(Environment.SpecialFolder.MyMusic);
            save_text.GetComponent<Text>().text = TextReplaceController.getTextByKey("saveSound");
            document_path = Path.Combine(document_path, "NewYankee5_OST");
            Directory.CreateDirectory(document_path);
            // The existing first row is the template; it keeps its own background sprite while
            // clones alternate starting with dark: row 1 dark, row 2 light, row 3 dark.
            GameObject example = melody_rows[0];
            bool isDark = true;
            melody_rows[0].name = 0.ToString();
            CommonIncludes.getChildGameObject(melody_rows[0], "sound_name").GetComponent<Text>().text = TextReplaceController.getTextByKey(melodies[0].name);
            // Rows are created only for clips beyond the first, so melody_rows ends up with one
            // entry per clip if it started with exactly one.
            for (int i = 1; i < melodies.Count; i++)
            {
                GameObject row = GameObject.Instantiate(example, example.transform.parent);
                row.GetComponent<Image>().sprite = isDark ? dark_line_sprite : light_line_sprite;
                isDark = !isDark;
                melody_rows.Add(row);
                melody_rows[i].name = i.ToString();
                CommonIncludes.getChildGameObject(melody_rows[i], "sound_name").GetComponent<Text>().text = TextReplaceController.getTextByKey(melodies[i].name);
            }
            audio_source = GetComponent<AudioSource>();
            lastImage = null;
        }

        void OnEnable()
        {
            lastImage = null;
            CSoundManager.stopSceneMusic();
            save_text.SetActive(false);
        }

        void OnDisable()
        {
            stopMusic();
            if (lastImage != null)
            {
                lastImage.sprite = play_sprite;
            }
            CSoundManager.startSceneMusic();
        }

        public void playButtonClick(GameObject button)
        {
            // The sprite doubles as state: a button showing stop_sprite is the one playing, so
            // clicking it stops instead of restarting.
            bool is_stop = button.GetComponent<Image>().sprite == stop_sprite;
            // Any previously active button is reset first, so switching tracks never leaves two
            // stop icons.
            if (lastImage != null)
            {
                lastImage.sprite = play_sprite;
            }
            lastImage = null;
            if (is_stop)
            {
                stopMusic();
            }
            else
            {
                playMusic(Int32.Parse(button.transform.parent.name));
                lastImage = button.GetComponent<Image>();
                lastImage.sprite = stop_sprite;
            }
        }

        private void stopMusic()
        {
            audio_source.Stop();
        }

        private void playMusic(int index)
        {
            // Stops the current clip before swapping so the AudioSource never changes clip
            // mid-play.
            stopMusic();
            audio_source.clip = melodies[index];
            audio_source.Play();
        }

        public void goToFolder()
        {
            // Recreates the folder in case it was deleted after Start, then hands the path to
            // Process.Start so the OS shell opens it.
            if (!Directory.Exists(document_path))
            {
                Directory.CreateDirectory(document_path);
            }
            System.Diagnostics.Process.Start(document_path);
        }

        public void copyFile(Button button)
        {
            // The save message is shown on every click, even when no copy happens.
            save_text.SetActive(true);
            if (!Directory.Exists(document_path))
            {
                Directory.CreateDirectory(document_path);
            }
            int melodyIndex = Int32.Parse(button.transform.parent.name);
            // The source file is named after the clip asset, the destination after its localized
            // title, e.g. clip "intro" copies to "<translated intro>.mp3".
            string fileName = "/" + melodies[melodyIndex].name + ".mp3";
            string fullFileName = "/" + TextReplaceController.getTextByKey(melodies[melodyIndex].name) + ".mp3";
            // Never overwrites an existing copy, and silently does nothing if the source mp3 is
            // absent.
            if ((!File.Exists(document_path + fullFileName)) && (File.Exists(resource_path + fileName)))
            {
                File.Copy(resource_path + fileName, document_path + fullFileName);
            }
        }
    }
}
