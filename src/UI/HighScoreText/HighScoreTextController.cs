/*
 * Shows the saved best score when the object is enabled and fades the text out once gameplay
 * starts.
 */
using DG.Tweening;
using HFramework.API;
using UnityEngine;
using UnityEngine.Events;

namespace RopeSwinger.UI.HighScoreText {
    public class HighScoreTextController : MonoBehaviour {
        [SerializeField] private HighScoreTextView view;
        [SerializeField] private float fadeOutTime;

        private void OnEnable() {
            var bestScore = HApi.Gameplay.GetBestScore();
            // A best score of zero or less clears the text, so a first run shows no "Best 0"
            // label.
            if(bestScore > 0) {
                view.SetText("Best " + bestScore);
            }
            else {
                view.SetText(string.Empty);
            }

            GameEvents.GameplayStarted.AddListener(OnGameplayStarted);
        }

        private void OnDisable() {
            GameEvents.GameplayStarted.RemoveListener(OnGameplayStarted);
        }

        private void OnGameplayStarted() {
            view.Fade(0, fadeOutTime);
        }
    }
}
