/*
 * Offsets the top bar's anchored y by Screen.safeArea.y for as long as it is enabled, keeping x
 * unchanged.
 */
using UnityEngine;

namespace RopeSwinger.UI
{
    public class TopBarSafeAreaView : MonoBehaviour
    {
        /// <summary>
        /// Only the y of this transform's anchored position is adjusted.
        /// </summary>
        [SerializeField] private RectTransform rectTransform;

        private void OnEnable()
        {
            // Subtracts Screen.safeArea.y on every enable; OnDisable adds it back.
            var currentAnchoredPos = rectTransform.anchoredPosition;
            rectTransform.anchoredPosition = new Vector2(currentAnchoredPos.x,
                currentAnchoredPos.y - Screen.safeArea.y);
        }

        private void OnDisable()
        {
            // Adding the offset back undoes the shift applied in OnEnable.
            rectTransform.anchoredPosition += new Vector2(0, Screen.safeArea.y);
        }
    }
}
