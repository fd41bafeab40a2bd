/*
 * An asset that holds the coin, death and time sprites SummaryWindow puts on its rows; it can be
 * created from the RopeSwinger asset menu.
 */
using UnityEngine;

namespace RopeSwinger.UI
{
    [CreateAssetMenu(menuName = "RopeSwinger/SummaryWindowData")]
    public class SummaryWindowData : ScriptableObject
    {
        [SerializeField] private Sprite coinIcon;
        [SerializeField] private Sprite deathIcon;
        [SerializeField] private Sprite timeIcon;

        public Sprite CoinIcon
        {
            get { return coinIcon; }
        }
        public Sprite DeathIcon
        {
            get { return deathIcon; }
        }
        public Sprite TimeIcon
        {
            get { return timeIcon; }
        }
    }
}
