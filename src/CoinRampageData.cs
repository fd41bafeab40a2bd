/*
 * Holds two tuning values that CoinRampageEffect reads: the chained coin count that fires the
 * highlight, and the longest allowed gap between chained coins.
 */
using UnityEngine;

namespace RopeSwinger
{
    [CreateAssetMenu(menuName = "RopeSwinger/CoinRampageData")]
    public class CoinRampageData : ScriptableObject
    {
        [SerializeField] private float maxTimeBetweenCollection;
        [SerializeField] private int coinsRequiredToTrigger;

        public int CoinsRequiredToTrigger => coinsRequiredToTrigger;

        public float MaxTimeBetweenCollection => maxTimeBetweenCollection;
    }
}
