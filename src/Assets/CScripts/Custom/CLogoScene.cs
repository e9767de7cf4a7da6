/*
 * Plays a sequence of splash logos listed in an XML file on disk, then moves to MainMenuScene.
 * Start reads the file with a regex and loads each existing image into Sprites, adding its
 * matching entry to Times and Skippables, so the three lists stay aligned by index. nextLogo
 * advances curentIndex, and startLogo resets the countdown. Update runs the countdown, fades the
 * image in and out, and calls nextLogo when time runs out or when a skippable logo gets a key
 * press.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace game
{
    public class CLogoScene : MonoBehaviour
    {
        public UnityEngine.UI.Image mainImage;
        public List<Sprite> Sprites;
        private List<int> Times; // введены с миллисикундах
        private List<bool> Skippables;

        /// <summary>
        /// Paths are relative to the working directory: the config is read from subDirName +
        /// configName, and each Image attribute is also prefixed with subDirName.
        /// </summary>
        public string subDirName = "assets/";
        public string configName = "logos/Logos.xml";
        private float midleTime;
        private float curentTime;
        public float timeToHide = 1f;
        private int curentIndex = -1;
        private Color fadeColor = new Color(1f, 1f, 1f, 0f);
        private bool curentSkippable;

        void Start()
        {
            Sprites = new List<Sprite>();
            Times = new List<int>();
            Skippables = new List<bool>();

            if (File.Exists(subDirName + configName))
            {
                string xmlText;
                using (var reader = new StreamReader(subDirName + configName))
                {
                    xmlText = reader.ReadToEnd();
                }
                // Attributes must appear in exactly this order and spacing for an entry to match;
                // entries that don't match are ignored.
                string conf_pattern = "<Logo Image=\"([^\"]*)\" Time=\"(\\d*)\" Skippable=\"(true|false)\" />";
                foreach (Match match in Regex.Matches(xmlText, conf_pattern))
                {
                    string image = subDirName + match.Groups[1].Value;
                    // A missing image skips the whole entry, so its time and flag are not added
                    // either.
                    if (File.Exists(image))
                    {
                        Sprites.Add(CommonIncludes.LoadNewSprite(image));
                        // An empty Time attribute fails to parse and leaves time at 0, so that
                        // logo lasts only the two fade periods.
                        int.TryParse(match.Groups[2].Value, out int time);
                        Times.Add(time);
                        Skippables.Add(match.Groups[3].Value[0] == 't');
                    }
                }
            }
            // With no config file or no matching entries, Sprites is empty and this goes straight
            // to the main menu.
            nextLogo();

            // midleTime was already set from the shorter time, so alpha starts below zero and the
            // first logo stays hidden for an extra half second before fading in.
            curentTime += 0.5f;
        }

        void nextLogo()
        {
            curentIndex++;
            if (curentIndex >= Sprites.Count)
            {
                CSceneManager.Instance.moveToScene("MainMenuScene");
                return;
            }
            startLogo(curentIndex);
        }

        void startLogo(int index)
        {
            mainImage.color = fadeColor;
            mainImage.sprite = Sprites[index];
            curentSkippable = Skippables[index];
            // Total display time is the configured milliseconds plus one fade-in and one fade-out.
            // Example: Time 3000 and timeToHide 1 give curentTime 5 and midleTime 2.5.
            curentTime = Times[index] / 1000f + (2f * timeToHide);
            midleTime = curentTime / 2f;
        }

        void Update()
        {
            if (Input.anyKeyDown && curentSkippable)
            {
                nextLogo();
            }
            curentTime -= Time.deltaTime;
            Color newColor = fadeColor;
            // In the first half, alpha rises as 2*midleTime - curentTime; in the second half, it
            // falls as curentTime. Both are divided by timeToHide. With curentTime 5 and midleTime
            // 2.5, alpha is 0 at the start, reaches 1 after one second, stays at or above 1
            // through the middle, and drops back to 0 as curentTime reaches 0.
            newColor.a = (curentTime > midleTime ? 2f * midleTime - curentTime : curentTime) / timeToHide;
            mainImage.color = newColor;
            if (curentTime < 0f)
            {
                nextLogo();
            }
        }

        public Sprite LoadNewSprite(string FilePath, float PixelsPerUnit = 100.0f)
        {
            Sprite NewSprite = new Sprite();
            Texture2D SpriteTexture = LoadTexture(FilePath);
            // The sprite covers the whole texture, with its pivot at the lower-left corner.
            NewSprite = Sprite.Create(SpriteTexture, new Rect(0, 0, SpriteTexture.width, SpriteTexture.height), new Vector2(0, 0), PixelsPerUnit);
            return NewSprite;
        }

        public Texture2D LoadTexture(string FilePath)
        {
            if (File.Exists(FilePath))
            {
                // Load a PNG or JPG file from disk to a Texture2D
                // Returns null if load fails

                byte[] FileData = File.ReadAllBytes(FilePath);
                Texture2D Tex2D = new Texture2D(2, 2);           // Create new "empty" texture
                if (Tex2D.LoadImage(FileData))           // Load the imagedata into the texture (size is set automatically)
                    return Tex2D;                 // If data = readable -> return texture
            }
            return null;                     // Return null if load failed
        }
    }
}
