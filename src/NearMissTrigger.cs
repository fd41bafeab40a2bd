/*
 * Copies the followed transform's position every physics step. When its trigger leaves an
 * obstacle-tagged collider, it casts rays at the test angles and at their negatives. The side with
 * the closer nearest hit wins, and the event gets the next combo color, that hit moved by offset,
 * and the matching up or down direction.
 */
using System.Collections.Generic;
using RopeSwinger.Utils;
using UnityEngine;

namespace RopeSwinger
{
    public class NearMissTrigger : MonoBehaviour
    {
        [SerializeField] private Transform follow;
        [SerializeField] private NearMissEffect nearMissEffect;
        [SerializeField] private float offset;
        [SerializeField] private List<float> testAngles;

        private void FixedUpdate()
        {
            transform.position = follow.position;
        }

        private void OnTriggerExit2D(Collider2D other)
        {
            if (other.CompareTag("Obstacle"))
            {
                var testPositive = GetPointAtAngles(follow.position, testAngles, 1);
                var testNegative = GetPointAtAngles(follow.position, testAngles, -1);

                // A side with no hits returns positiveInfinity and loses. If both sides miss, the
                // comparison is false and the negative side is used.
                if (Vector2.Distance(testPositive, follow.position) < Vector2.Distance(testNegative, follow.position))
                {
                    GameEvents.NearMissTrigger.Invoke(nearMissEffect.GetColor(), testPositive + Vector2.up * offset, Vector2.up);
                }
                else
                {
                    GameEvents.NearMissTrigger.Invoke(nearMissEffect.GetColor(), testNegative+ Vector2.down * offset, Vector2.down);

                }
            }
        }

        private Vector2 GetPointAtAngles(Vector2 origin, List<float> angles, float sign)
        {
            var closestPoint = Vector2.positiveInfinity;
            var minDistance = float.MaxValue;
            // For angles 30 and 60, a sign of -1 tests -30 and -60. Only hits with a non-null
            // Target count.
            angles.ForEach(angle =>
            {
                var hitPoint = Rays.GetHitPoint(origin, angle * sign, 100);
                if (hitPoint.Target != null)
                {
                    var d = Vector2.Distance(origin, hitPoint.ContactPoint);
                    if (d < minDistance)
                    {
                        minDistance = d;
                        closestPoint = hitPoint.ContactPoint;
                    }
                }
            });

            return closestPoint;
        }
    }
}
