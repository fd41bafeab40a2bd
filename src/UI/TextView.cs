/*
 * The base text view for score, streak and high-score labels: it sets the string and either snaps
 * the text alpha or tweens it.
 */
using TMPro;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

namespace RopeSwinger.UI
{
    public class TextView : MonoBehaviour
    {
        [SerializeField] protected RectTransform rectTransform;
        [SerializeField] protected TextMeshProUGUI text;

        public void SetText(string t)
        {
            text.text = t;
        }

        public void SetVisible(bool visible)
        {
            // A zero-duration fade switches the text between fully opaque and fully transparent.
            text.DOFade(visible ? 1 : 0, 0);
        }

        public void Fade(float finalValue, float duration)
        {
            // Fades change only alpha, so text set while hidden stays invisible until faded in.
            text.DOFade(finalValue, duration);
        }
    }
}
