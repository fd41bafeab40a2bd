/*
 * Bundles the level progress bar and level labels under one CanvasGroup, so both can be faded
 * together. Each call is passed straight to the bar, the text or the group alpha.
 */
using UnityEngine;
using DG.Tweening;

namespace RopeSwinger.UI
{
    public class LevelProgressGroup : MonoBehaviour
    {
        [SerializeField] private CanvasGroup group;
        [SerializeField] private LevelProgressBar progressBar;
        [SerializeField] private LevelProgressText progressText;

        public void Initialize()
        {
            progressBar.Initialize();
            // A zero-duration fade makes the group fully opaque on initialization.
            Fade(1, 0);
        }

        public void Fade(float finalValue, float duration)
        {
            group.DOFade(finalValue, duration);
        }

        public void SetText(int level)
        {
            progressText.SetCurrentLevelText(level);
        }

        public void SetProgress(float value)
        {
            progressBar.SetFill(value);
        }
    }
}
