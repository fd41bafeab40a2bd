/*
 * Holds the fade-in and fade-out durations for CounterEffectView; the bonus message stretches them
 * two and five times.
 */
using UnityEngine;

namespace RopeSwinger
{
    [CreateAssetMenu(menuName = "RopeSwinger/CounterEffectData")]
    public class CounterEffectData : ScriptableObject
    {
        [SerializeField] private float inTime;
        [SerializeField] private float outTime;

        public float InTime => inTime;

        public float OutTime => outTime;
    }
}
