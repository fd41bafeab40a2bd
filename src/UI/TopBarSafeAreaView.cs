using UnityEngine;

namespace RopeSwinger.UI
{
    public class TopBarSafeAreaView : MonoBehaviour
    {
        [SerializeField] private RectTransform rectTransform;

        private void OnEnable()
        {
            // Subtracts Screen.safeArea.y from the current position on every enable, without
            // resetting, so offsets add up across re-enables.
            var currentAnchoredPos = rectTransform.anchoredPosition;
            rectTransform.anchoredPosition = new Vector2(currentAnchoredPos.x,
                currentAnchoredPos.y - Screen.safeArea.y);
        }
    }
}
