/*
 * Shows the current theme's background: whenever LevelThemeChanged fires while this object is
 * enabled, the cached SpriteRenderer's sprite is replaced with the theme's Background.
 */
using RopeSwinger.Configs.Templates;
using UnityEngine;

namespace RopeSwinger.Stage
{
    [RequireComponent(typeof(SpriteRenderer))]
    public class Background : MonoBehaviour
    {
        private SpriteRenderer spriteRenderer;

        private void Awake()
        {
            // Cached in Awake, which runs before OnEnable, so the renderer exists before the first
            // theme change arrives.
            spriteRenderer = GetComponent<SpriteRenderer>();
        }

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
            spriteRenderer.sprite = data.Background;
        }
    }
}
