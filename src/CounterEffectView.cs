using DG.Tweening;
using TMPro;
using UnityEngine;

namespace RopeSwinger
{
    /// <summary>
    /// Shows "+N" style texts for streak counts, super coins and level bonuses.
    /// </summary>
    public class CounterEffectView : MonoBehaviour
    {
        [SerializeField] private RectTransform rectTransform;
        [SerializeField] private TextMeshProUGUI text;
        [SerializeField] private CounterEffectData data;

        private void OnEnable()
        {
            var anchoredPos = rectTransform.anchoredPosition;
            // Shifts down by the safe area's bottom offset; runs on every enable, so the shift
            // adds up each time the object is re-enabled.
            rectTransform.anchoredPosition = new Vector2(anchoredPos.x, anchoredPos.y + Screen.safeArea.y);
            GameEvents.SuperCoinCollision.AddListener(OnSuperCoinCollision);
            GameEvents.CounterEffectSignal.AddListener(OnCounterEffectSignal);
            GameEvents.LevelBonusEffect.AddListener(OnLevelBonusEffectSignal);

            // Start hidden until a signal arrives.
            text.DOFade(0, 0);
        }

        private void OnDisable()
        {
            GameEvents.SuperCoinCollision.RemoveListener(OnSuperCoinCollision);
            GameEvents.CounterEffectSignal.RemoveListener(OnCounterEffectSignal);
            GameEvents.LevelBonusEffect.RemoveListener(OnLevelBonusEffectSignal);
        }

        private void OnCounterEffectSignal(int counter)
        {
            text.text = $"+{counter}";
            FadeInAndOut(data.InTime, data.OutTime);
        }

        private void OnLevelBonusEffectSignal(int bonusScore)
        {
            text.text = $"+{bonusScore} bonus";
            // The level bonus lingers longer: with InTime 0.2 and OutTime 0.5 it fades in over 0.4
            // s and out over 2.5 s.
            FadeInAndOut(data.InTime * 2, data.OutTime * 5);
        }

        private void OnSuperCoinCollision()
        {
            text.text = "+5";
            FadeInAndOut(data.InTime, data.OutTime);
        }

        /// <summary>
        /// A new sequence is started on each call without stopping the previous one, so overlapping
        /// signals tween the same alpha together.
        /// </summary>
        private void FadeInAndOut(float inTime, float outTime)
        {
            var sequence = DOTween.Sequence();
            sequence.Append(text.DOFade(1, inTime));
            sequence.Append(text.DOFade(0, outTime));
        }
    }
}
