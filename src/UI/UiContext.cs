/*
 * A single entry point the game uses to drive the level UI: the progress group, the tutorial veil,
 * the summary window and the skip button. Initialize must be called first; it sets up the progress
 * bar's measurements and starts with the tutorial hidden. Windows are shown by activating their
 * object and animating them, and are hidden by animating and then deactivating after the duration
 * the hide animation returns.
 */
using HFramework.API;
using RopeSwinger.UI.TutorialScreen;
using UnityEngine;

namespace RopeSwinger.UI
{
    public class UiContext : MonoBehaviour
    {
        [SerializeField] private SummaryWindow summaryWindow;
        [SerializeField] private TutorialScreenVeil tutorialScreenVeil;
        [SerializeField] private LevelProgressGroup levelProgressGroup;
        [SerializeField] private SkipLevelButton skipLevelButton;

        private int nearMissActiveCounter;

        public void Initialize()
        {
            levelProgressGroup.Initialize();
            tutorialScreenVeil.gameObject.SetActive(false);
        }

        public void SetLevelText(int level)
        {
            levelProgressGroup.SetText(level);
        }

        public void SetLevelProgressFill(float fill)
        {
            levelProgressGroup.SetProgress(fill);
        }

        public void SetLevelProgressGroupAlpha(float alpha, float time)
        {
            levelProgressGroup.Fade(alpha, time);
        }

        public void DisplayTutorialWindow()
        {
            tutorialScreenVeil.gameObject.SetActive(true);
        }

        public void DisplayWindow(int collectedCoins, int totalCoins, int deathCount, int seconds)
        {
            summaryWindow.gameObject.SetActive(true);
            // Texts are set after activation and before AnimateShow; attempts are deaths plus one,
            // so 0 deaths shows "Total attempts: 1".
            summaryWindow
                .SetTitle("level summary")
                .SetCollectedCoins("Coins: " + collectedCoins)
                .SetDeathCount("Total attempts: " + (deathCount+1))
                .SetLevelTime("Level time: " + seconds + "s")
                .SetCloseButtonText("next");

            summaryWindow.AnimateShow();
        }

        public void HideWindow(bool instantly = false)
        {
            var time = summaryWindow.AnimateHide();
            // When instantly is true, the delay is zero, so deactivation does not wait out the
            // hide animation.
            Invoke(nameof(DisableWindow), instantly ? 0 : time);
        }

        public void SetSkipLevelButtonActive(bool active, bool animate = true)
        {
            if (active)
            {
                // The analytics event is sent every time the button is activated.
                HApi.Utils.SendAnalyticsEvent("skip_enabled", new AnalyticsParamData("st1", "bonus"));
                skipLevelButton.gameObject.SetActive(true);
                skipLevelButton.Show(0);
            }
            else
            {
                // Hide returns its duration, which delays deactivation so the animation can play.
                var hideTime = skipLevelButton.Hide(0, animate);

                if (!animate)
                {
                    DisableSkipButton();
                }
                else
                {
                    Invoke(nameof(DisableSkipButton), hideTime);
                }
            }
        }

        private void DisableWindow()
        {
            summaryWindow.gameObject.SetActive(false);
        }

        private void DisableSkipButton()
        {
            skipLevelButton.gameObject.SetActive(false);
        }
    }
}
