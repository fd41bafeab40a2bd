/*
 * Activates the object and restarts its particle system from the beginning, stopping it first if
 * it is already playing.
 */
using UnityEngine;

namespace RopeSwinger.Stage.Particles
{
    public class PlayerShootParticles : MonoBehaviour
    {
        [SerializeField] private ParticleSystem particles;

        public void Play()
        {
            gameObject.SetActive(true);

            if (particles.isPlaying)
            {
                particles.Stop();
            }
            
            particles.Play();
        }
    }
}
