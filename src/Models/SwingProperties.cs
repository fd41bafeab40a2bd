/*
 * Pivot point and angular velocity of one swing, with the velocity kept within a given range.
 */
using HFramework.Utils.MinMaxRange;
using RopeSwinger.Utils;
using UnityEngine;

namespace RopeSwinger.Models
{
    public struct SwingProperties
    {
        public Vector2 PivotPoint;
        public float AngularVelocity;
        
        public void NormalizeVelocity(MinMaxFloat range)
        {
            // Example: the range 1..5 turns 7 into 5 and 0.5 into 1.
            AngularVelocity = Mathf.Clamp(AngularVelocity, range.min, range.max);
        }
    }
}
