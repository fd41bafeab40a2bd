/*
 * Tints the wave sprite with the theme's WavesColor whenever the level theme changes while the
 * object is enabled.
 */
using RopeSwinger.Configs.Templates;
using UnityEngine;

namespace RopeSwinger.Stage
{
    [RequireComponent(typeof(SpriteRenderer))]
    public class Wave : MonoBehaviour
    {
        [Range(0,1)]
        [SerializeField]
        private float alphaValue;
        private SpriteRenderer spriteRenderer;

        private void Awake()
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
        }

        private void OnEnable()
        {
            // Listens only while enabled; a theme sent while the object is disabled leaves the old
            // tint in place.
            GameEvents.LevelThemeChanged.AddListener(OnLevelThemeChanged);
        }

        private void OnDisable()
        {
            GameEvents.LevelThemeChanged.RemoveListener(OnLevelThemeChanged);
        }

        private void OnLevelThemeChanged(LevelThemeData data)
        {
            var color = data.WavesColor;
            // The theme's alpha is replaced by the serialized alphaValue, so only the RGB comes
            // from the theme.
            color.a = alphaValue;
            spriteRenderer.color = color;
        }
    }
}
