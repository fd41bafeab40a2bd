/*
 * Fires effect events from the keyboard for testing: A sends a near miss with the next combo color
 * at the origin, H sends the highlight, and C sends an increasing counter.
 */
using RopeSwinger.Utils;
using UnityEngine;

namespace RopeSwinger.DebugUtils
{
    public class EffectsTest : MonoBehaviour
    {
        [SerializeField] private float cooldown;
        [SerializeField] private NearMissEffect effect;
        private float lastLaunchTime;
        private int counter;

        private void Update()
        {
            // One cooldown gates all keys. Holding a key repeats it once per cooldown, and keys
            // held together in the same frame all fire.
            if (lastLaunchTime + cooldown > Time.time)
            {
                return;
            }
            if (Input.GetKey(KeyCode.A))
            {
                lastLaunchTime = Time.time;
                GameEvents.NearMissTrigger.Invoke(effect.GetColor(), Vector3.zero, Vector2.zero);
            }
            if (Input.GetKey(KeyCode.H))
            {
                lastLaunchTime = Time.time;
                GameEvents.HighlightEffectSignal.Invoke();
            }

            if (Input.GetKey(KeyCode.C))
            {
                lastLaunchTime = Time.time;
                counter++;
                GameEvents.CounterEffectSignal.Invoke(counter);
            }
        }
    }
}
