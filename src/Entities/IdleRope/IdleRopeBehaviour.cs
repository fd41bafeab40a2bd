/*
 * Swings an idle rope pivot back and forth around Z. A timer drives a 0-to-1 ping-pong phase, the
 * curve reshapes that phase, and the result is mapped into the rotation range.
 */
using UnityEngine;
using HFramework.Utils.MinMaxRange;

namespace RopeSwinger.Entities.IdleRope
{
    public class IdleRopeBehaviour : MonoBehaviour
    {
        [SerializeField] private MinMaxFloat rotationRange;
        [SerializeField] private float speed;
        [SerializeField] private AnimationCurve animationCurve;

        private float phase;
        private float timer;

        public void UpdateRotation()
        {
            timer += Time.deltaTime;

            // PingPong folds timer*speed back into 0..1; for example, speed 0.5 and timer 3 give
            // 1.5, which folds back to 0.5.
            phase = Mathf.PingPong(timer * speed, 1f);

            var progress = animationCurve.Evaluate(phase);

            var rotationAngle = Mathf.Lerp(rotationRange.min, rotationRange.max, progress);

            transform.localRotation = Quaternion.Euler(0f, 0f, rotationAngle);
        }

        public void Reset()
        {
            timer = 0f;
            transform.localRotation = Quaternion.identity;
        }
    }
}
