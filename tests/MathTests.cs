/*
 * Checks the rope math helpers: angular and linear velocity convert into each other, and the rope
 * gun's angle for a direction below the origin comes out past 180 degrees rather than negative.
 */
using RopeSwinger.Utils;
using UnityEngine;
using Xunit;

namespace RopeSwinger.Tests
{
    public class MathTests
    {
        [Fact]
        public void AngularAndLinearVelocityConvertBothWays()
        {
            // One turn a second on radius 1 gives a speed of 2π, all of it along y here.
            var velocity = Math.AngularVelocityToLinearVelocity(1f, 360f, 90f);
            Assert.Equal(0f, velocity.x, 4);
            Assert.Equal(2f * Mathf.PI, velocity.y, 4);
            Assert.Equal(360f, Math.LinearVelocityToAngularVelocity(1f, velocity), 3);
        }

        [Fact]
        public void RopeAngleBelowTheOriginIsMirroredPastStraightDown()
        {
            Assert.Equal(90f, Math.GetAngleForRopeGun(Vector2.zero, Vector2.up), 3);
            Assert.Equal(270f, Math.GetAngleForRopeGun(Vector2.zero, Vector2.down), 3);
            Assert.Equal(225f, Math.GetAngleForRopeGun(Vector2.zero, new Vector2(-1, -1)), 3);
        }
    }
}
