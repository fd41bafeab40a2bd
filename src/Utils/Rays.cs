/*
 * Casts 2D rays from a point at given angles and returns what the first hit touched and where.
 */
using UnityEngine;

namespace RopeSwinger.Utils
{
    public static class Rays
    {
        public static HitInfo GetHitPoint(Vector2 origin, float angle, float distance = 100f)
        {
            Vector2 dir = Math.GetVec2FromAngle(angle);

            RaycastHit2D hit =  Physics2D.Raycast(origin, dir, distance);

            if (hit.transform != null)
            {
                return new HitInfo()
                {
                    Target = hit.transform,
                    ContactPoint = hit.point
                };
            }
            // A miss yields a null Target and a zero ContactPoint.
            return new HitInfo()
            {
                ContactPoint = Vector2.zero,
                Target = null
            };

        }

        public static Vector2 GetCenterPoint(Vector2 origin, float angle1, float angle2)
        {
            var leftHitInfo = GetHitPoint(origin, angle1);
            var rightHitInfo = GetHitPoint(origin, angle2);

            // A missed ray adds Vector2.zero to the average, so a hit at (4, 2) plus a miss gives
            // (2, 1).
            return (leftHitInfo.ContactPoint + rightHitInfo.ContactPoint) / 2;
        }
    }

}
