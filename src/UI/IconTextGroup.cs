/*
 * Groups a TextMeshPro label with an icon image and exposes both, along with its own
 * RectTransform, so windows can fill them in and scale the row.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace RopeSwinger.UI
{
    public class IconTextGroup : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI text;
        [SerializeField] private Image icon;

        public TextMeshProUGUI Text { get { return text; } }
        public Image Icon { get { return icon; } }
        public RectTransform Rect { get; private set; }

        private void OnEnable()
        {
            // Rect is captured on each enable, so it stays null until the object has been enabled
            // once; SummaryWindow scales rows through it.
            Rect = GetComponent<RectTransform>();
        }
    }
}
