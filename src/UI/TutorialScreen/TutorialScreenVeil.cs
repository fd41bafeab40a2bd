/*
 * Dims the screen behind the tutorial window. On enable it snaps the veil transparent, fades it to
 * the target alpha and animates the window in. On the tutorial close signal it lets the window's
 * hide animation set the timing for both the veil fade-out and the deactivation of this object.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace RopeSwinger.UI.TutorialScreen
{
    public class TutorialScreenVeil : MonoBehaviour
    {
        [SerializeField] private Image veil;
        [SerializeField] private TutorialScreenView tutorialScreen;
        [SerializeField] private float targetVeilAlpha;
        [SerializeField] private float fadeTime;

        private void OnEnable()
        {
            // The veil starts from zero alpha on every enable, whatever alpha it ended with last
            // time.
            veil.DOFade(0, 0);
            veil.DOFade(targetVeilAlpha, fadeTime);
            tutorialScreen.AnimateShow();

            GameEvents.TutorialScreenCloseSignal.AddListener(OnClose);
        }

        private void OnDisable()
        {
            GameEvents.TutorialScreenCloseSignal.RemoveListener(OnClose);
        }

        private void OnClose()
        {
            var animationTime = tutorialScreen.AnimateHide();
            veil.DOFade(0, animationTime);
            // Deactivation waits for the hide animation to end, and that also unsubscribes OnClose
            // through OnDisable.
            Invoke(nameof(Disable), animationTime);
        }

        private void Disable()
        {
            gameObject.SetActive(false);
        }
    }
}
