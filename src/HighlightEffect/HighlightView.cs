/*
 * On each highlight signal, fades the sprite up to the effect's TopValue alpha over InTime, then
 * down to zero over OutTime.
 */
using DG.Tweening;
using UnityEngine;

namespace RopeSwinger.HighlightEffect
{
    public class HighlightView : MonoBehaviour
    {
        [SerializeField] private SpriteRenderer image;
        [SerializeField] private HighlightEffect effect;

        private void OnEnable()
        {
            GameEvents.HighlightEffectSignal.AddListener(Animate);
        }

        private void OnDisable()
        {
            GameEvents.HighlightEffectSignal.RemoveListener(Animate);
        }

        private void Animate()
        {
            // Sequences are not stored, so overlapping signals run side by side.
            var sequence = DOTween.Sequence();
            sequence.Append(image.DOFade(effect.TopValue, effect.InTime));
            sequence.Append(image.DOFade(0, effect.OutTime));
        }
    }
}
