using HFramework.Utils;
using UnityEngine;

namespace RopeSwinger.Audio
{
    public class AudioController : HSingleton<AudioController>
    {
        [SerializeField] private AudioSource audioSource;
        /// <summary>
        /// One clip per AudioClipEvent, in the order the enum declares them.
        /// </summary>
        [SerializeField] private AudioClip[] clips;

        public void PlaySfx(AudioClipEvent clipEvent)
        {
            audioSource.PlayOneShot(clips[(int)clipEvent]);
        }
    }
}
