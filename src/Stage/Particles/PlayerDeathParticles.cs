/*
 * Puts the player texture on the death particles' renderer each time they are enabled. The texture
 * is static, so a call on any instance sets it for all instances, and it shows from the next
 * enable.
 */
using UnityEngine;

namespace RopeSwinger.Stage.Particles
{
    public class PlayerDeathParticles : Particle
    {
        [SerializeField] private ParticleSystem playerRepresentationParticles;

        private static Texture playerTexture;

        public void SetPlayerRenderer(Texture texture)
        {
            playerTexture = texture;
        }
        
        protected override void OnEnable()
        {
            base.OnEnable();
            var particlesRenderer = playerRepresentationParticles.GetComponent<ParticleSystemRenderer>();
            particlesRenderer.material.mainTexture = playerTexture;
        }
    }
}
