/*
 * Handles how the player body looks and moves when scripted. It holds the current swing data and
 * rotates the body around the pivot, drifts and spins it into the finish vortex, and fades and
 * scales the sprite and trail with DOTween. Initialize must run before any other call, because
 * every method uses the stored references.
 */
using DG.Tweening;
using UnityEngine;
using RopeSwinger.Models;

namespace RopeSwinger
{
    public class PlayerPresenter
    {
        private Transform transform;
        private SpriteRenderer spriteRenderer;
        private PlayerTrail trail;
        private Vector3 baseScale;
        public SwingProperties SwingData { get; set; }

        private float lastAngle;

        public void Initialize(Transform transform, SpriteRenderer spriteRenderer, PlayerTrail trail)
        {
            this.transform = transform;
            this.spriteRenderer = spriteRenderer;
            this.trail = trail;
            // Appear restores the scale captured here.
            baseScale = transform.localScale;
        }

        /// <summary>
        /// Angular velocity is treated as degrees per second, because RotateAround takes degrees.
        /// </summary>
        public void UpdateSwing()
            => transform.RotateAround(SwingData.PivotPoint, Vector3.forward, SwingData.AngularVelocity * Time.deltaTime);

        /// <summary>
        /// Lerps from the current position rather than the start, so each step closes a growing
        /// fraction of the remaining gap. The body arrives once currentTime reaches finishTime.
        /// </summary>
        public void DriftTowards(Vector2 finishVortex, float currentTime, float finishTime)
            => transform.position = Vector2.Lerp(transform.position, finishVortex, currentTime / finishTime);

        public void RotateAround(Vector2 finishPoint, float rotationDelta)
            => transform.RotateAround(finishPoint, Vector3.forward, rotationDelta);

        public void Appear(float time)
        {
            Fade(time, 1f);
            Scale(time, baseScale);
            trail.FadeIn(time);
            trail.ScaleUp(time);
        }

        public void Disappear(float time)
        {
            Fade(time, 0f);
            Scale(time, Vector3.zero);
            trail.FadeOut(time);
            trail.ScaleDown(time);
        }

        /// <summary>
        /// Only alpha changes, and the tween runs from the current colour.
        /// </summary>
        private void Fade(float time, float finalAlpha)
        {
            var color = spriteRenderer.color;
            color.a = finalAlpha;

            spriteRenderer.DOColor(color, time);
        }

        private void Scale(float time, Vector3 finalScale) => transform.DOScale(finalScale, time);
    }
}
