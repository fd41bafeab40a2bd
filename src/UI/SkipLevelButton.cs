/*
 * A skip-level button that, when pressed, logs a "skip_clicked" analytics event, including whether
 * a reward ad is ready, and then shows a reward ad. Only a successful ad logs "skip_finished" and
 * raises GameEvents.SkipLevelButton, so the game acts on the skip only after the ad.
 */
using HFramework.API;
using HFramework.Strange;
using UnityEngine;
using UnityEngine.UI;

namespace RopeSwinger.UI
{
    [RequireComponent(typeof(Button))]
    public class SkipLevelButton : HButton
    {
        [SerializeField] private Button button;

        private void OnEnable()
        {
            // Calling the base HButton handlers keeps its own enable and disable logic running
            // alongside the click listener.
            base.OnEnable();
            button.onClick.AddListener(OnPressed);
        }

        private void OnDisable()
        {
            base.OnDisable();
            button.onClick.RemoveListener(OnPressed);
        }

        private void OnPressed()
        {
            HApi.Utils.SendAnalyticsEvent("skip_clicked",
                new AnalyticsParamData("st1", "bonus"), 
                new AnalyticsParamData("st3", "menu"),
                new AnalyticsParamData("skip_video_available", HApi.Utils.IsCustomRewardAdReady()));
            // A failed or skipped ad leaves the level unchanged and sends no further event.
            HApi.Utils.ShowCustomRewardAd(success =>
            {
                if (success)
                {
                    HApi.Utils.SendAnalyticsEvent("skip_finished", new AnalyticsParamData("st1", "bonus"));
                    GameEvents.SkipLevelButton.Invoke();
                }
            });
        }
    }
}
