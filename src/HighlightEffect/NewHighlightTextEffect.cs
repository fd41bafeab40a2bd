/*
 * Plays the highlight word on two texts at once. The standard text fades in while growing from
 * scale zero to one, then fades out. The shadow fades to half alpha while growing to one, then
 * swells further as it fades. OnEnable hides and shrinks both texts.
 */
using DG.Tweening;
using DG.Tweening.Plugins.Options;
using RopeSwinger.Utils;
using TMPro;
using UnityEngine;

namespace RopeSwinger.HighlightEffect
{
    public class NewHighlightTextEffect : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI standard;
        [SerializeField] private TextMeshProUGUI shadow;
        [SerializeField] private HighlightEffect effect;

        private void OnEnable()
        {
            GameEvents.HighlightEffectSignal.AddListener(OnEffectTrigger);
            standard.DOFade(0, 0);
            shadow.DOFade(0, 0);
            standard.rectTransform.DOScale(0, 0);
            shadow.rectTransform.DOScale(0, 0);
        }

        private void OnDisable()
        {
            GameEvents.HighlightEffectSignal.RemoveListener(OnEffectTrigger);
        }

        private void OnEffectTrigger()
        {
            var word = effect.WordBank.GetRandom();
            standard.text = word;
            shadow.text = word;
            
            var standardSequence = DOTween.Sequence();
            standardSequence.Insert(0, standard.DOFade(1, effect.InTime));
            // DOBlendableScaleBy adds to the current scale, so this reaches one only because the
            // standard text starts at zero. The reset at the end of the sequence keeps later
            // triggers from stacking on top of it.
            standardSequence.Insert(0, standard.rectTransform.DOBlendableScaleBy(Vector3.one, effect.InTime));
            standardSequence.Insert(effect.InTime, standard.DOFade(0, effect.OutTime));
            
            standardSequence.Insert(effect.InTime + effect.OutTime, standard.rectTransform.DOScale(0, 0)); //reset global shit for next effect
            
            var shadowSequence = DOTween.Sequence();
            // This is set directly rather than tweened, so the shadow restarts at zero on every
            // trigger even though its sequence ends at scale three (1 + 2).
            shadow.rectTransform.localScale = Vector3.zero;
            shadowSequence.Insert(0, shadow.DOFade(0.5f, effect.InTime));
            shadowSequence.Insert(0, shadow.rectTransform.DOScale(Vector3.one, effect.InTime));
            shadowSequence.Insert(effect.InTime, shadow.rectTransform.DOBlendableScaleBy(Vector3.one * 2, effect.OutTime));
            shadowSequence.Insert(effect.InTime, shadow.DOFade(0, effect.OutTime));
        }
    }
}
