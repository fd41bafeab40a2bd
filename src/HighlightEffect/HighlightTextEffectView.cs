/*
 * On each highlight signal, shows a word from the effect's word bank and fades it fully in and
 * back out.
 */
using DG.Tweening;
using RopeSwinger.Utils;
using TMPro;
using UnityEngine;

namespace RopeSwinger.HighlightEffect
{
    public class HighlightTextEffectView : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI text;
        [SerializeField] private HighlightEffect effect;

        private void OnEnable()
        {
            GameEvents.HighlightEffectSignal.AddListener(OnEffectTrigger);
            text.DOFade(0, 0);
        }

        private void OnDisable()
        {
            GameEvents.HighlightEffectSignal.RemoveListener(OnEffectTrigger);
        }

        private void OnEffectTrigger()
        {
            text.text = effect.WordBank.GetRandom();
            // The sequence is not kept, so a signal during a running fade starts a second sequence
            // on the same alpha.
            var sequence = DOTween.Sequence();
            sequence.Append(text.DOFade(1, effect.InTime));
            sequence.Append(text.DOFade(0, effect.OutTime));
        }
    }
}
