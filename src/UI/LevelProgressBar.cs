/*
 * Draws a horizontal progress bar by stretching an indicator image's width between zero and the
 * background's width. Initialize must run before SetFill, because it caches the width range, the
 * indicator transform and the fixed height that SetFill relies on.
 */
using HFramework.Utils.MinMaxRange;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace RopeSwinger.UI
{
    public class LevelProgressBar : MonoBehaviour
    {
        [SerializeField] private Image background;
        [SerializeField] private Image indicator;

        private MinMaxFloat indicatorRange;
        /// <summary>
        /// Kept from the indicator's initial size so that SetFill changes only the width.
        /// </summary>
        private float fillHeight;
        private RectTransform indicatorTransform;

        public void Initialize()
        {
            float backgroundWidth = background.rectTransform.rect.width;
            indicatorRange = new MinMaxFloat(0, backgroundWidth);
            indicatorTransform = indicator.rectTransform;
            fillHeight = indicator.rectTransform.sizeDelta.y;
        }

        public void SetFill(float fillValue)
        {
            float clampedFillValue = Mathf.Clamp(fillValue, 0, 1);
            // For example, with a background 300 wide, a fill of 0.5 gives a width of 150, while
            // 1.4 is clamped to 1 and gives 300.
            float indicatorWidth = Mathf.Lerp(indicatorRange.min, indicatorRange.max, clampedFillValue);
            indicatorTransform.sizeDelta = new Vector2(indicatorWidth, fillHeight);
        }
    }
}
