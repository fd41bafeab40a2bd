/*
 * Tracks a chain of coin collisions. A coin extends the chain if it arrives within
 * MaxTimeBetweenCollection of the previous coin and both body checks pass; otherwise the chain
 * restarts at one. Every CoinsRequiredToTrigger chained coins fire the highlight, and after the
 * first highlight each chained coin also sends the running total.
 */
using UnityEngine;

namespace RopeSwinger
{
    public class CoinRampageEffect : MonoBehaviour
    {
        [SerializeField] private PlayerBody body;
        [SerializeField] private CoinRampageData data;
        
        private float lastTimeCollision;
        private int collisionCounter;
        private int totalCounter;
        private bool triggered;

        private void OnEnable()
        {
            GameEvents.CoinCollision.AddListener(OnCoinCollision);
        }

        private void OnDisable()
        {
            GameEvents.CoinCollision.RemoveListener(OnCoinCollision);
        }

        private void OnCoinCollision()
        {
            if (lastTimeCollision + data.MaxTimeBetweenCollection > Time.time && body.IsCloseToMaxVelocity() && body.Rotation < 0)
            {
                collisionCounter++;
                totalCounter++;
                
                if (triggered)
                {
                    GameEvents.CounterEffectSignal.Invoke(totalCounter);
                }
            }
            else
            {
                collisionCounter = 1;
                totalCounter = 1;
                triggered = false;
            }

            lastTimeCollision = Time.time;

            // With three required, coins 1 to 3 fire the highlight, coin 4 sends total 4, and coin
            // 6 fires the highlight again.
            if (collisionCounter >= data.CoinsRequiredToTrigger)
            {
                GameEvents.HighlightEffectSignal.Invoke();
                collisionCounter = 0;
                triggered = true;
            }
        }
    }
}
