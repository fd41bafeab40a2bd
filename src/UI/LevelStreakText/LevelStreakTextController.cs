/*
 * Shows a level streak message whenever GameEvents.LevelFinishedStreak fires, and subscribes only
 * while the component is enabled.
 */
using UnityEngine;

namespace RopeSwinger.UI.LevelStreakText
{
    public class LevelStreakTextController : MonoBehaviour
    {
        [SerializeField] private LevelStreakTextView view;


        private void OnEnable()
        {
            // Clearing on enable keeps stale text from showing before the first streak event.
            view.SetText(string.Empty);
            GameEvents.LevelFinishedStreak.AddListener(OnLevelFinishedStreak);
        }

        private void OnDisable()
        {
            GameEvents.LevelFinishedStreak.RemoveListener(OnLevelFinishedStreak);
        }

        private void OnLevelFinishedStreak(int streak)
        {
            // +1 because it starts from zero, but streak text is from 1.
            view.SetText($"[level streak {streak + 1}]");
            // The message is set first and then faded in and back out.
            view.FadeInAndOut();
        }
    }
}
