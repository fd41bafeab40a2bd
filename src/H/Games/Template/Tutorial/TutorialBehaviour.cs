using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace H.Games.Template.Tutorial
{
    [RequireComponent(typeof(Animation))]
    public class TutorialBehaviour : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI text;
        [SerializeField] private float fadeTime = .5f;
        [SerializeField] private List<MaskableGraphic> tutorialComponents;

        private bool isActive;

        private Animation anim;
        private Sequence fadeSequence;

        /// <summary>
        /// Without an Animation the hint hides itself, because PlayAnimationUnscaled needs one.
        /// </summary>
        private void Awake()
        {
            anim = GetComponent<Animation>();
            if (anim == null)
            {
                gameObject.SetActive(false);
            }
        }

        private void OnEnable()
        {
            SetHandActive(true);
        }

        /// <summary>
        /// This method resets the alpha to 1. Because on enable, the alpha value is set to 0.
        /// </summary>
        private void ResetGraphicAlpha()
        {
            foreach (var graphic in tutorialComponents)
            {
                var color = graphic.color;
                color.a = 1;
                graphic.color = color;
            }
        }

        /// <summary>
        /// With true the object is shown and faded in. With false it fades out and only turns
        /// itself off when the fade ends.
        /// </summary>
        public void SetHandActive(bool active)
        {
            isActive = active;
            if (active)
            {
                gameObject.SetActive(true);
                FadeIn();
                return;
            }

            FadeOut();
        }

        public bool IsActive()
        {
            return isActive;
        }

        public void SetText(string message)
        {
            text.text = message;
        }

        private void FadeIn()
        {
            // The alpha must come back first, also after a fade-out cut short, because the fade
            // tweens from 0 to the graphic's current alpha and would stay invisible otherwise.
            ResetGraphicAlpha();
            Fade(true, Play);
        }

        private void FadeOut()
        {
            Fade(false, Deactivate);
        }

        private void Fade(bool fadeIn, TweenCallback onComplete = null)
        {
            // The old fade stops without its callback, so a cut fade-out does not turn the object
            // off and a cut fade-in does not start a second animation.
            fadeSequence.Kill();
            fadeSequence = DOTween.Sequence();
            // The sequence ignores time scale so it still runs while the game is paused.
            fadeSequence.SetUpdate(true);
            foreach (var graphic in tutorialComponents)
            {
                if (fadeIn)
                {
                    // With From the graphic starts at alpha 0 and fades to its current alpha.
                    fadeSequence.Join(graphic.DOFade(0, fadeTime).From());
                    continue;
                }

                fadeSequence.Join(graphic.DOFade(0, fadeTime));
            }

            fadeSequence.OnComplete(onComplete);
            fadeSequence.Play();
        }

        private void Deactivate()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Because animation class uses normal Time.deltaTime, it is not working when timeScale set to 0. Because when
        /// tutorial opens, game will pause. For that reason, this method is used for animating with Time.unscaledDeltaTime
        /// </summary>
        private void Play()
        {
            StartCoroutine(PlayAnimationUnscaled());
        }

        private IEnumerator PlayAnimationUnscaled()
        {
            anim.Play();
            float currentTime = 0;
            float clipLength = anim.clip.length;
            AnimationState animationState = anim[anim.clip.name];
            // The loop ends when the clip stops or the hint is turned off. Once the hint is turned
            // off the animation stops on the next frame.
            while (anim.isPlaying && isActive)
            {
                currentTime = Mathf.Min(clipLength, currentTime + Time.unscaledDeltaTime);
                float step = currentTime / clipLength;
                animationState.normalizedTime = step;
                // Only looping clips start again from zero. Other clips stay at their end.
                if (currentTime >= clipLength && animationState.wrapMode == WrapMode.Loop)
                {
                    currentTime = 0;
                }

                yield return new WaitForEndOfFrame();
            }

            anim.Stop();
        }
    }
}
