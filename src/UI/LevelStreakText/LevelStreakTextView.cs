/*
 * Adds a one-shot fade-in and fade-out to a TextView, with timings scaled from CounterEffectData.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using RopeSwinger;

namespace RopeSwinger.UI.LevelStreakText
{
    public class LevelStreakTextView : TextView
    {
        [SerializeField] private CounterEffectData data;

        public void FadeInAndOut()
        {
            Sequence sequence = DOTween.Sequence();
            // The fade-in takes twice InTime, then the appended fade-out starts and takes five
            // times OutTime.
            sequence.Append(text.DOFade(1, data.InTime*2));
            sequence.Append(text.DOFade(0, data.OutTime*5));
        }
    }
}
