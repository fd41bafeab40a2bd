/*
 * Adds nothing to Particle; it inherits only the lifetime switch-off.
 */
using UnityEngine;

namespace RopeSwinger.Stage.Particles
{
    public class PlayerTrail : Particle
    {
    }
}
