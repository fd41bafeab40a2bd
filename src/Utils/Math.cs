/*
 * Degree-based geometry for rope swinging: converting between an angle and a unit vector, between
 * linear speed and angular speed in degrees per second, measuring the rope radius, and giving the
 * rope gun a 0–360 aim angle. GetSwingProperties combines the radius and speed conversions to turn
 * the current velocity into a swing around the hook point.
 */
using RopeSwinger.Models;
using UnityEngine;

namespace RopeSwinger.Utils
{
    public static class Math
    {
        public static Vector2 GetVec2FromAngle(this float angle)
        {
            // The angle is taken in degrees, and 0 points along +x.
            angle *= Mathf.Deg2Rad;
            return new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
        }

        public static float LinearVelocityToAngularVelocity(float radius, Vector2 velocity)
        {
            float vel = velocity.magnitude;
            // One full circle, 2πr, per second equals 360 degrees per second; with radius 1 and
            // speed 2π, the result is 360.
            return vel * 360f / (radius * Mathf.PI * 2f);
        }

        public static Vector2 AngularVelocityToLinearVelocity(float radius, float angularVelocity, float angle)
        {
            // This inverts the conversion above, and the magnitude is laid along the given angle's
            // direction.
            float velMagnitude = Mathf.PI * angularVelocity * radius / 180f;
            Vector2 unitVec = GetVec2FromAngle(angle);

            return unitVec * velMagnitude;
        }

        public static float GetRadius(Vector2 origin, Vector2 destination)
        {
            return (destination - origin).magnitude;
        }

        // 1 - X
        // 0 - Y
        // BaseVector - vector from which we count angle
        public static float GetAngleRelativeTo(Vector2 originPoint, Vector2 destPoint, Vector2 baseVector)
        {
            Vector2 v1 = destPoint - originPoint;

            var dot = Vector2.Dot(v1, baseVector);
            var v1Mag = v1.magnitude;
            // The result lies between 0 and 180 and assumes baseVector has unit length; a
            // zero-length offset divides by zero and gives NaN.
            return Mathf.Acos(dot / v1Mag) * Mathf.Rad2Deg;
        }

        public static float GetAngleForRopeGun(Vector2 originPoint, Vector2 destPoint)
        {
            float angle = GetAngleRelativeTo(originPoint, destPoint, Vector2.right);
            var distanceVec = destPoint-originPoint;
            var dot = Vector2.Dot(distanceVec, Vector2.up);
            
            // Points below the origin are mirrored into 180–360: straight down gives 90 from +x,
            // which becomes 180 + (180 − 90) = 270.
            if (dot < 0)
            {
                float baseAngle = 180 - angle;
                angle = 180 + baseAngle;
            }
            return angle;
        }

        public static SwingProperties GetSwingProperties(Vector2 origin, Vector2 dest, Vector2 velocity)
        {
            float radius = GetRadius(origin, dest);
            float angularVelocity = LinearVelocityToAngularVelocity(radius, velocity);
            // The angular velocity is an unsigned magnitude, and the pivot is the destination
            // point the rope attaches to.
            return new SwingProperties()
            {
                AngularVelocity = angularVelocity,
                PivotPoint = dest
            };
        }
    }
}
