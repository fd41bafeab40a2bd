// Stand-in for the maker's HFramework UI helpers: Window, CloseWindowButton, HButton and the letter
// collection's LetterGame2DAsset. Not the framework itself; only what the game calls.
using System;
using DG.Tweening;
using HFramework.API;
using UnityEngine;
using UnityEngine.UI;

namespace HFramework.Windows
{
    public class Window : MonoBehaviour
    {
        [SerializeField] private float hideTime = 0.3f;

        public event Action OnWindowShow;

        public void AnimateShow()
        {
            gameObject.SetActive(true);
            OnWindowShow?.Invoke();
        }

        /// <summary>
        /// The time the window takes to hide; the caller deactivates it after that.
        /// </summary>
        public float AnimateHide() => hideTime;

        protected virtual void OnShow()
        {
        }
    }

    /// <summary>
    /// A button that raises OnClick when pressed while shown and enabled.
    /// </summary>
    public class CloseWindowButton : Button
    {
        private bool shown = true;
        private bool buttonEnabled = true;

        public event Action OnClick;

        public void Show(float delay) => Invoke(nameof(Appear), delay);

        public void Hide(bool animate)
        {
            shown = false;
            buttonEnabled = false;
        }

        public void EnableButton() => buttonEnabled = true;

        private void Appear() => shown = true;

        private void Awake() => onClick.AddListener(Press);

        private void Press()
        {
            if (shown && buttonEnabled)
            {
                OnClick?.Invoke();
            }
        }
    }
}

namespace HFramework.Strange
{
    /// <summary>
    /// A button that grows in when shown and shrinks away when hidden.
    /// </summary>
    public class HButton : MonoBehaviour
    {
        [SerializeField] private float hideTime = 0.3f;

        protected virtual void OnEnable()
        {
        }

        protected virtual void OnDisable()
        {
        }

        public void Show(float delay) => transform.DOScale(1f, delay);

        /// <summary>
        /// Returns the time the hide takes: nothing when it is not animated.
        /// </summary>
        public float Hide(float delay, bool animate)
        {
            float time = animate ? delay + hideTime : 0f;
            transform.DOScale(0f, time);
            return time;
        }
    }
}

namespace HFramework.LetterCollection.Implementation.Game
{
    /// <summary>
    /// A collectable letter: the player's touch collects it.
    /// </summary>
    public class LetterGame2DAsset : MonoBehaviour
    {
        public virtual void Collect()
        {
            HApi.Gameplay.RecordLetter(name);
            gameObject.SetActive(false);
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            if (other.CompareTag("Player"))
            {
                Collect();
            }
        }
    }
}
