/*
 * Swaps the water sprite to the theme's Water sprite whenever the level theme changes.
 */
using RopeSwinger.Configs.Templates;
using UnityEngine;

namespace RopeSwinger.Stage
{
    [RequireComponent(typeof(SpriteRenderer))]
    public class Water : MonoBehaviour
    {
        private SpriteRenderer spriteRenderer;
        
        private void Awake()
        {
            // The renderer is cached once; RequireComponent makes sure it exists.
            spriteRenderer = GetComponent<SpriteRenderer>();
        }

        private void OnEnable()
        {
            // Listens only while enabled, so a theme sent while the object is disabled is not
            // applied when it becomes enabled again.
            GameEvents.LevelThemeChanged.AddListener(OnLevelThemeChanged);
        }

        private void OnDisable()
        {
            GameEvents.LevelThemeChanged.RemoveListener(OnLevelThemeChanged);
        }

        private void OnLevelThemeChanged(LevelThemeData data)
        {
            spriteRenderer.sprite = data.Water;
        }
    }
}
