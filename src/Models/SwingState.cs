/*
 * Snapshot of one swing: body and anchor positions, angle and target flag, with the radius taken
 * from Math.GetRadius.
 */
using UnityEngine;
using Math = RopeSwinger.Utils.Math;

namespace RopeSwinger.Models
{
    public struct SwingState
    {
        public Vector2 BodyPosition;
        public Vector2 AnchorPosition;
        public float Angle;
        public bool ReachedTarget;
        
        public float GetRadius()
        {
            return Math.GetRadius(BodyPosition, AnchorPosition);
        }
    }
}
