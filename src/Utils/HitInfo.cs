/*
 * Pairs a hit target's Transform with the 2D contact point.
 */
using UnityEngine;

namespace RopeSwinger.Utils
{
    public struct HitInfo
    {
        public Transform Target;
        public Vector2 ContactPoint;
    }
}
