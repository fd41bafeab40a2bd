/*
 * On a level theme change, turns on color over lifetime with a gradient from the theme's start
 * lava color to its end lava color, with alpha falling from 1 to 0.
 */
using RopeSwinger.Configs.Templates;
using UnityEngine;
using UnityEngine.PlayerLoop;

namespace RopeSwinger.Stage.Particles
{
    public class LavaParticles : MonoBehaviour
    {
        [SerializeField] private ParticleSystem particles;

        private void OnEnable()
        {
            GameEvents.LevelThemeChanged.AddListener(OnLevelThemeChanged);
        }
        
        private void OnDisable()
        {
            GameEvents.LevelThemeChanged.RemoveListener(OnLevelThemeChanged);
        }

        private void OnLevelThemeChanged(LevelThemeData data)
        {
            // The module is a struct, but Unity forwards its writes to the particle system, so no
            // assignment back is needed.
            var colorModule = particles.colorOverLifetime;
            colorModule.enabled = true;
            var gradient = new Gradient();
            gradient.SetKeys(
                new []{new GradientColorKey(data.LavaParticlesStartColor, 0), new GradientColorKey(data.LavaParticlesEndColor, 1)},
                new []{new GradientAlphaKey(1, 0), new GradientAlphaKey(0, 1)});
            colorModule.color = gradient;
        }
    }
}
