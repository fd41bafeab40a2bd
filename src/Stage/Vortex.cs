/*
 * Recolors the vortex's child particle systems whenever the level theme changes, using the theme's
 * two vortex colors with a fixed alpha.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RopeSwinger.Configs.Templates;
using UnityEngine;

namespace RopeSwinger.Stage
{
    public class Vortex : MonoBehaviour
    {
        [Range(0,1)]
        [SerializeField]
        private float alphaValue;
        private List<ParticleSystem> particles;

        private void Awake()
        {
             // Collected once; children inactive at Awake are left out, since
             // GetComponentsInChildren skips inactive objects by default.
             particles = GetComponentsInChildren<ParticleSystem>().ToList();
        }

        private void OnEnable()
        {
            // Subscribed only while enabled, so a theme change raised while disabled is missed.
            GameEvents.LevelThemeChanged.AddListener(OnLevelThemeChanged);
        }

        private void OnDisable()
        {
            GameEvents.LevelThemeChanged.RemoveListener(OnLevelThemeChanged);
        }

        private void OnLevelThemeChanged(LevelThemeData data)
        {
            var colorOne = data.VortexColorOne;
            colorOne.a = alphaValue;
            var colorTwo = data.VortexColorTwo;
            colorTwo.a = alphaValue;
            
            particles.ForEach(particle =>
            {
                // main returns a module wrapper, and setting startColor on this copy still writes
                // to the particle system.
                var particleSystemMain = particle.main;
                // The two-color gradient starts each particle at a random color between colorOne
                // and colorTwo.
                particleSystemMain.startColor = new ParticleSystem.MinMaxGradient(colorOne, colorTwo);
            });
        }
    }
}
