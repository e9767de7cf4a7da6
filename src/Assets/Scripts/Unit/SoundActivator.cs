using UnityEngine;

namespace game
{
    /// <summary>
    /// Звуки работника: играет клип на своем AudioSource
    /// </summary>
    public class SoundActivator : MonoBehaviour
    {
        public void enableSound(AudioClip clip)
        {
            CSoundManager.StartSound(this, GetComponent<AudioSource>(), clip);
        }
    }
}
