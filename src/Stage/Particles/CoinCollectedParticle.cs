/*
 * Declares an empty component with no fields or behaviour.
 */
using UnityEngine;

namespace RopeSwinger.Stage.Particles
{
    public class CoinCollectedParticle : MonoBehaviour
    {
        
    }
}
