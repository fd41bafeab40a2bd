/*
 * Hands out near-miss colors in turn: each request within comboTimer of the last one takes the
 * next color, wrapping around, and a longer pause restarts at the first color.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RopeSwinger
{
    [CreateAssetMenu(menuName = "RopeSwinger/Effects/Near Miss Effect")]
    public class NearMissEffect : ScriptableObject
    {
        [SerializeField] private List<Color> colors;
        [SerializeField] private float comboTimer;

        /// <summary>
        /// This state is kept on the asset, so every caller of the same asset shares one combo.
        /// </summary>
        private float lastColorAsk;
        private int currentCombo;

        public Color GetColor()
        {
            if (lastColorAsk + comboTimer > Time.time)
            {
                currentCombo = (currentCombo + 1) % colors.Count;
            }
            else
            {
                currentCombo = 0;
            }

            lastColorAsk = Time.time;
            return colors[currentCombo];
        }
    }
}
