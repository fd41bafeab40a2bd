/*
 * Fades a sprite in while the player emits a sonic wave, shaking it as it appears, and fades it
 * out otherwise. Each switch records the current alpha as the starting point, so a fade that
 * reverses midway carries on from where it was instead of jumping.
 */
using DG.Tweening;
using UnityEngine;

namespace RopeSwinger
{
    [RequireComponent(typeof(SpriteRenderer))]
    public class SonicAirEffect : MonoBehaviour
    {
        [SerializeField] private SpriteRenderer spriteRenderer;
        [SerializeField] private PlayerBehaviour player;
        [SerializeField] private Color emptyColor;
        [SerializeField] private Color fullColor;
        [SerializeField] private float fadeInDuration;
        [SerializeField] private float fadeOutDuration;
        [SerializeField] private float strength = 1f;
        [SerializeField] private int vibrato = 10;
        [SerializeField] private float randomness = 90f;

        [SerializeField] private float shakeEffectDuration;

        /// <summary>
        /// Starting at None means the first Update always enters one of the branches and sets up
        /// its fade.
        /// </summary>
        private FadeState state = FadeState.None;
        private Vector3 startPosition;
        private float timer;
        private float startAlphaValue;
        private Color color;

        private void Start()
        {
            spriteRenderer.color = emptyColor;
            startPosition = transform.localPosition;
        }

        private void InterpolateOpacity(float finalState, float currentTime, float duration)
        {
            // Lerp clamps its factor, so the alpha holds at the target once the timer passes the
            // duration; for example, start 0.4, target 0 and 0.25 s of a 0.5 s fade give 0.2.
            var currentAlpha = Mathf.Lerp(startAlphaValue, finalState, currentTime / duration);
            color.a = currentAlpha;
            spriteRenderer.color = color;
        }

        private void Update()
        {
            if (player.IsEmittingSonicWave())
            {
                if (state != FadeState.In)
                {
                    state = FadeState.In;
                    startAlphaValue = spriteRenderer.color.a;
                    // RGB switches at once to the full colour; only alpha is interpolated.
                    color = fullColor;
                    timer = 0;
                    transform.DOShakePosition(shakeEffectDuration, strength, vibrato, randomness);
                }

                InterpolateOpacity(fullColor.a, timer, fadeInDuration);
            }
            else
            {
                if (state != FadeState.Out)
                {
                    // Stops the shake tween and restores the starting local position so the shake
                    // leaves no offset.
                    transform.DOKill();
                    state = FadeState.Out;
                    startAlphaValue = spriteRenderer.color.a;
                    color = emptyColor;
                    timer = 0;
                    transform.localPosition = startPosition;
                }

                InterpolateOpacity(emptyColor.a, timer, fadeOutDuration);
            }

            // The timer advances after interpolating, so the first frame of each fade uses time
            // zero and the recorded start alpha.
            timer += Time.deltaTime;
        }

        enum FadeState
        {
            In,
            Out,
            None
        }
    }
}
