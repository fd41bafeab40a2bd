/*
 * A level summary window whose setters return the window itself, so a caller can chain title and
 * row texts before showing it. On enable it assigns the three row icons from SummaryWindowData and
 * subscribes the OK button and the show handler. When shown, the rows are shrunk to zero, held for
 * idleAnimationTime and then popped back to full scale with an elastic ease, each one staggered by
 * half the show duration. Pressing OK raises GameEvents.SummaryWindowClosed for whatever closes
 * and advances the level.
 */
using System.Collections;
using DG.Tweening;
using HFramework.Windows;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace RopeSwinger.UI
{
    public class SummaryWindow : Window
    {
        [SerializeField] private SummaryWindowData data;

        [SerializeField] private TextMeshProUGUI titleText;
        [SerializeField] private IconTextGroup collectedCoinsGroup;
        [SerializeField] private IconTextGroup deathCountGroup;
        [SerializeField] private IconTextGroup levelTimeGroup;
        [SerializeField] private TextMeshProUGUI closeButtonText;
        [SerializeField] private CloseWindowButton okButton;

        [SerializeField] private float idleAnimationTime;
        [SerializeField] private float showAnimationDuration;

        /// <summary>
        /// Each setter returns this, which allows the chained call style used by
        /// UiContext.DisplayWindow.
        /// </summary>
        public SummaryWindow SetTitle(string text)
        {
            titleText.text = text;
            return this;
        }

        public SummaryWindow SetCollectedCoins(string text)
        {
            collectedCoinsGroup.Text.text = text;
            return this;
        }

        public SummaryWindow SetDeathCount(string text)
        {
            deathCountGroup.Text.text = text;
            return this;
        }

        public SummaryWindow SetLevelTime(string text)
        {
            levelTimeGroup.Text.text = text;
            return this;
        }

        public SummaryWindow SetCloseButtonText(string text)
        {
            closeButtonText.text = text;
            return this;
        }

        protected override void OnShow()
        {
            // The animation runs as a coroutine so it can wait for idleAnimationTime before the
            // tweens start.
            StartCoroutine(AnimateText());
        }

        private void OnEnable()
        {
            okButton.OnClick += OnCloseEvent;
            // Unsubscribing in OnDisable pairs with this subscription, so repeated enables don't
            // stack handlers.
            OnWindowShow += OnShow;

            collectedCoinsGroup.Icon.sprite = data.CoinIcon;
            deathCountGroup.Icon.sprite = data.DeathIcon;
            levelTimeGroup.Icon.sprite = data.TimeIcon;
        }

        private void OnDisable()
        {
            okButton.OnClick -= OnCloseEvent;
            OnWindowShow -= OnShow;
        }

        private void OnCloseEvent()
        {
            GameEvents.SummaryWindowClosed.Invoke();
        }

        private IEnumerator AnimateText()
        {
            // The rows are collapsed first so they stay invisible during the idle wait; Rect comes
            // from IconTextGroup.OnEnable.
            DownscaleTexts(Vector2.zero);
            yield return new WaitForSeconds(idleAnimationTime);

            Sequence seq = DOTween.Sequence();
            // With a duration of 0.6, the coins row starts at 0, deaths at 0.3 and time at 0.6, so
            // all three finish by 1.2 s after the wait.
            seq.Insert(0, collectedCoinsGroup.Rect.DOScale(Vector2.one, showAnimationDuration)
                .SetEase(Ease.OutElastic));
            seq.Insert(showAnimationDuration/2, deathCountGroup.Rect.DOScale(Vector2.one, showAnimationDuration)
                .SetEase(Ease.OutElastic));
            seq.Insert(showAnimationDuration, levelTimeGroup.Rect.DOScale(Vector2.one, showAnimationDuration)
                .SetEase(Ease.OutElastic));
        }

        private void DownscaleTexts(Vector2 scale)
        {
            collectedCoinsGroup.Rect.localScale = scale;
            deathCountGroup.Rect.localScale = scale;
            levelTimeGroup.Rect.localScale = scale;
        }
    }
}
