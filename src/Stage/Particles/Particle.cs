/*
 * Base for particle objects. It records the enable time and, when disable is set, deactivates the
 * object once more than lifeTime seconds have passed. Overrides of OnEnable must call it to
 * restart the clock.
 */
using UnityEngine;

namespace RopeSwinger.Stage.Particles
{
    public abstract class Particle : MonoBehaviour
    {
        [SerializeField] private float lifeTime;
        [SerializeField] private bool disable;

        private float startTime;

        protected virtual void OnEnable()
        {
            startTime = Time.time;
        }

        private void Update()
        {
            if (disable == false)
            {
                return;
            }

            if (startTime + lifeTime < Time.time)
            {
                gameObject.SetActive(false);
            }
        }
    }
}
