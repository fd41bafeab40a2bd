/*
 * Keeps the running player score and mirrors every change both to HApi's gameplay score and to the
 * on-screen text through the Score property. On enable it restores the last saved score and hides
 * the text until gameplay starts. Coins add 1, super coins add 5, and a level bonus counts up over
 * time. Crossing the finish line saves the score, and game over saves 0, so the next level or
 * session starts from zero after a loss.
 */
using HFramework.API;
using System.Collections;
using UnityEngine;

namespace RopeSwinger.UI
{
    public class ScoreTextController : MonoBehaviour
    {
        [SerializeField] private ScoreTextView view;
        [SerializeField] private float fadeInTime;
        [SerializeField] private float gainAnimationTime;

        private int score;
        /// <summary>
        /// Every assignment goes through this setter, so the HApi score and the view can never lag
        /// behind the field.
        /// </summary>
        private int Score
        {
            get { return score; }
            set
            {
                score = value;
                HApi.Gameplay.SetCurrentScore(score);
                view.SetText(score.ToString());
            }
        }

        private void OnEnable()
        {
            // The setter pushes the restored value at once, so the hidden text already holds it
            // before it fades in.
            Score = Utils.SaveController.GetLastPlayerScore();
            view.SetVisible(false);

            GameEvents.GameplayStarted.AddListener(OnGameplayStarted);
            GameEvents.FinishLineCrossed.AddListener(OnFinishLineCrossed);

            GameEvents.CoinCollision.AddListener(OnCoinCollision);
            GameEvents.SuperCoinCollision.AddListener(OnSuperCoinCollision);
            GameEvents.GameOverSignal.AddListener(OnGameOverSignal);
            GameEvents.ContinueForAd.AddListener(OnContinueForAd);
            GameEvents.LevelFinishedBonus.AddListener(OnLevelFinishedBonus);
        }

        private void OnDisable()
        {
            GameEvents.GameplayStarted.RemoveListener(OnGameplayStarted);
            GameEvents.FinishLineCrossed.RemoveListener(OnFinishLineCrossed);

            GameEvents.CoinCollision.RemoveListener(OnCoinCollision);
            GameEvents.SuperCoinCollision.RemoveListener(OnSuperCoinCollision);
            GameEvents.GameOverSignal.RemoveListener(OnGameOverSignal);
            GameEvents.ContinueForAd.RemoveListener(OnContinueForAd);
            GameEvents.LevelFinishedBonus.RemoveListener(OnLevelFinishedBonus);
        }

        #region [listeners]

        private void OnGameplayStarted()
        {
            view.Fade(1, fadeInTime);
        }

        private void OnContinueForAd()
        {
            // Reassigning the same value makes the setter re-send the score to HApi and refresh
            // the text after the ad continue.
            Score = score;
        }

        private void OnFinishLineCrossed()
        {
            Utils.SaveController.SetLastPlayerScore(Score);
        }

        private void OnGameOverSignal(Vector2 pos)
        {
            Utils.SaveController.SetLastPlayerScore(0);
        }

        private void OnCoinCollision()
        {
            Score += 1;
        }

        private void OnSuperCoinCollision()
        {
            Score += 5;
        }

        private void OnLevelFinishedBonus(int bonusPoints)
        {
            StartCoroutine(AnimateGain(bonusPoints, gainAnimationTime));
            // The effect event fires right away, while the coroutine starts counting, not once the
            // count-up finishes.
            GameEvents.LevelBonusEffect.Invoke(bonusPoints);
        }

        #endregion

        private IEnumerator AnimateGain(int gain, float duration)
        {
            float time = 0;
            // The starting score is captured once, and each frame sets Score to this base plus the
            // share of the gain reached so far.
            int baseScore = Score;

            while (time < duration)
            {
                // With a gain of 10 over 1 second, at 0.55 s the lerp gives 5.5, which truncates
                // to +5.
                float lerpedScore = Mathf.Lerp(0, gain, time / duration);
                Score = baseScore + (int)lerpedScore;
                time += Time.deltaTime;
                yield return null;
            }

            // The loop can stop before time/duration reaches 1, so the exact final total is set
            // here.
            Score = baseScore + gain;
        }
    }
}
