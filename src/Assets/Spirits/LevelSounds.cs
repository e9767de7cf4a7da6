/*
 * Holds the level's sound clips set in the inspector. It exposes the instance through a static
 * Instance, so other scripts read clips such as LevelSounds.Instance.unicorn.
 */
using UnityEngine;

/// <summary>
/// This sounds need only for speak objects (hero, wife - have other effects, like play and immortal)
/// </summary>
namespace game
{
    public class LevelSounds : MonoBehaviour
    {
        public static LevelSounds Instance { get; private set; }

        // castle:
        public AudioClip castle_door;

        public AudioClip scary_worker;
        public AudioClip go_to_work;
        public AudioClip add_worker;
        public AudioClip add_mercenary;
        public AudioClip hero_target1;
        public AudioClip hero_target2;
        public AudioClip wife_target1;
        public AudioClip wife_target2;
        public AudioClip shot;
        public AudioClip add_resource;
        public AudioClip show_panel;
        public AudioClip bell;
        public AudioClip altar_ready;
        public AudioClip altar_start;
        public AudioClip altar_stop;
        public AudioClip kick_worker;
        public AudioClip cat;
        public AudioClip unicorn;

        void Awake()
        {
            // Each Awake overwrites Instance, so with several copies in a scene the last one to
            // wake is used.
            Instance = this;
        }
    }

}
