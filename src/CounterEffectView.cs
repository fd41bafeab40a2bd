/*
 * Shows a short "+N" text for three events (the counter signal, the level bonus and the super
 * coin) and fades it in and then out through DOTween. The text starts hidden on enable. Each
 * handler sets the message and calls FadeInAndOut, and because only one sequence is stored, a
 * newer message cuts off the fade of an older one. Listeners are added in OnEnable and removed in
 * OnDisable, so the view reacts only while it is active.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

namespace RopeSwinger
{
    public class CounterEffectView : MonoBehaviour
    {
        [SerializeField] private RectTransform rectTransform;
        [SerializeField] private TextMeshProUGUI text;
        [SerializeField] private CounterEffectData data;

        private Sequence sequence;

        private void OnEnable()
        {
            var anchoredPos = rectTransform.anchoredPosition;
            // Shifts by the safe area's bottom offset on every enable; OnDisable takes it back.
            rectTransform.anchoredPosition = new Vector2(anchoredPos.x, anchoredPos.y + Screen.safeArea.y);
            GameEvents.SuperCoinCollision.AddListener(OnSuperCoinCollision);
            GameEvents.CounterEffectSignal.AddListener(OnCounterEffectSignal);
            GameEvents.LevelBonusEffect.AddListener(OnLevelBonusEffectSignal);

            // A zero-duration fade to alpha 0 hides the text until the first message arrives.
            text.DOFade(0, 0);
        }

        private void OnDisable()
        {
            rectTransform.anchoredPosition -= new Vector2(0, Screen.safeArea.y);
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
            // With InTime 0.2 and OutTime 0.5, the bonus text fades in over 0.4 s and out over 2.5
            // s.
            FadeInAndOut(data.InTime * 2, data.OutTime * 5);
        }

        private void OnSuperCoinCollision()
        {
            text.text = "+5";
            FadeInAndOut(data.InTime, data.OutTime);
        }

        /// <summary>
        /// A new signal stops the previous sequence, so only one tweens the alpha.
        /// </summary>
        private void FadeInAndOut(float inTime, float outTime)
        {
            sequence.Kill();
            sequence = DOTween.Sequence();
            sequence.Append(text.DOFade(1, inTime));
            sequence.Append(text.DOFade(0, outTime));
        }
    }
}
