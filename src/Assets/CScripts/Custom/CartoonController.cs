/*
 * Plays a cartoon made of several CartoonScene objects, each with its own subscenes. Awake drops
 * scenes whose profile flag is unset and shows the first one that remains. next() asks the current
 * scene for its next subscene; when that scene is exhausted, it swaps to the following scene after
 * hide_timer, or loads next_scene after the last one. Update calls next() on its own after
 * wait_timer seconds pass without a step.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

namespace game
{
    /// <summary>
    /// управляет коллекцией представлений мультика
    /// </summary>
    public class CartoonController : MonoBehaviour
    {
        public List<CartoonScene> comics;
        public List<Text> texts;
        public string next_scene = "MapScene";
        /// <summary>
        /// hide_timer is the fade and swap delay in seconds and is also read by CartoonScene;
        /// wait_timer is the auto-advance delay.
        /// </summary>
        public float hide_timer = 0.25f, wait_timer = 10;
        float current_wait_timer;
        int current_comics = 0;


        void Awake()
        {
            // Walks backward so that RemoveAt does not shift entries that are still to be checked.
            for (int a = comics.Count - 1; a >= 0; a--)
            {
                comics[a].controller = this;
                comics[a].gameObject.SetActive(false);
                // A scene with a non-empty profile_property is kept only when that profile
                // property is non-zero.
                if (comics[a].profile_property != string.Empty)
                {
                    if (CProfileManager.getProperty(comics[a].profile_property) == 0)
                    {
                        comics.RemoveAt(a);
                    }
                }
            }
            comics[current_comics].gameObject.SetActive(true);
        }

        void Start()
        {
            next();
        }

        // Update is called once per frame
        void Update()
        {
            if (current_comics < comics.Count)
            {
                current_wait_timer += Time.deltaTime;
                if (current_wait_timer > wait_timer)
                {
                    next();
                }
            }
        }

        public void next()
        {
            // Between hiding one scene and activating the next, the new current scene is still
            // inactive, so calls made in that window are dropped.
            if (!comics[current_comics].gameObject.activeSelf)
            {
                return;
            }
            CSoundManager.buttonClick();
            current_wait_timer = 0f;
            if (!comics[current_comics].showNextSubscene())
            {
                current_comics++;
                if (current_comics >= comics.Count)
                {
                    CSceneManager.Instance.moveToScene(next_scene);
                    return;
                }
                // The index is copied so the delayed callback still refers to this pair of scenes.
                var _current = current_comics;
                comics[_current - 1].hide();
                StartCoroutine(CommonIncludes.doAfterSeconds(hide_timer, () =>
                {
                    comics[_current - 1].gameObject.SetActive(false);
                    comics[_current].gameObject.SetActive(true);
                    comics[_current].showNextSubscene();
                }));
            }
        }

        /// <summary>
        /// Returns the name of the cartoon scene to show before or after the given level, or an
        /// empty string when that level has none. Only level 1 has a cartoon before it; levels 10,
        /// 15, 25, 36, 47, 49 and 50 have one after.
        /// </summary>
        public static string showCartoonScene(int level_number, bool is_before = true)
        {
            if (is_before)
            {
                if (level_number == 1)
                {
                    return "Cartoon1";
                }
            }
            else
            {
                if (level_number == 10)
                {
                    return "Cartoon2";
                }
                if (level_number == 15)
                {
                    return "Cartoon3";
                }
                if (level_number == 25)
                {
                    return "Cartoon4";
                }
                if (level_number == 36)
                {
                    return "Cartoon5";
                }
                if (level_number == 47)
                {
                    return "Cartoon6";
                }
                if (level_number == 49)
                {
                    return "Cartoon7";
                }
                if (level_number == 50)
                {
                    return "Cartoon8";
                }
            }
            return string.Empty;
        }

        public void closeCartoon()
        {
            CSceneManager.Instance.moveToScene(next_scene);
        }
    }

    [Serializable]
    public class CartoonSubscene
    {
        public Sprite img;
        public List<string> strings;
        public List<GameObject> bubbles;
    }
}
