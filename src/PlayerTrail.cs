/*
 * Fades the trail's start alpha and scales its start width using coroutines that step a lerp each
 * frame between zero and the values Awake captured from the TrailRenderer. Each public call starts
 * a new coroutine and none stops another, so overlapping calls on the same property all write to
 * it each frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace RopeSwinger
{
    [RequireComponent(typeof(TrailRenderer))]
    public class PlayerTrail : MonoBehaviour
    {
        [SerializeField] private TrailRenderer trailRenderer;

        private float baseValue;
        private float baseWidth;

        public void FadeOut(float time)
        {
            StartCoroutine(FadeAction(baseValue, 0, time));
        }

        public void FadeIn(float time)
        {
            StartCoroutine(FadeAction(0, baseValue, time));
        }
        
        public void ScaleDown(float time)
        {
            StartCoroutine(ScaleAction(baseWidth, 0, time));
        }
        
        public void ScaleUp(float time)
        {
            StartCoroutine(ScaleAction(0, baseWidth, time));
        }

        private void Awake()
        {
            // Replaces the serialized reference; RequireComponent guarantees the component exists.
            trailRenderer = GetComponent<TrailRenderer>();
            baseValue = trailRenderer.startColor.a;
            baseWidth = trailRenderer.startWidth;
        }

        private IEnumerator FadeAction(float startValue, float endValue, float duration)
        {
            var timer = 0f;
            var color = trailRenderer.startColor;
            // FadeOut(0.5) from alpha 0.8 gives 0.4 after 0.25 s. A duration of zero skips the
            // loop and sets the end value at once.
            while (timer < duration)
            {
                color.a = Mathf.Lerp(startValue, endValue, timer / duration);
                trailRenderer.startColor = color;
                timer += Time.deltaTime;
                yield return null;
            }

            // The loop's last lerp stops short of 1, so the end value is set exactly here.
            color.a = endValue;
            trailRenderer.startColor = color;
            yield return null;
        }
        
        private IEnumerator ScaleAction(float startValue, float endValue, float duration)
        {
            var timer = 0f;
            while (timer < duration)
            {
                trailRenderer.startWidth = Mathf.Lerp(startValue, endValue, timer / duration);
                timer += Time.deltaTime;
                yield return null;
            }

            trailRenderer.startWidth = endValue;
            yield return null;
        }
    }
}
