/*
 * A tutorial window whose OK button raises GameEvents.TutorialScreenCloseSignal;
 * TutorialScreenVeil handles the signal and hides the window.
 */
using DG.Tweening;
using HFramework.Windows;
using UnityEngine;

namespace RopeSwinger.UI.TutorialScreen
{
    public class TutorialScreenView : Window
    {
        [SerializeField] private CloseWindowButton okButton;

        private void OnEnable()
        {
            okButton.OnClick += OnCloseEvent;
            
            // The button is hidden and then shown again on each enable, so it starts from its
            // hidden state every time the tutorial opens.
            okButton.Hide(false);
            okButton.Show(2);
            okButton.EnableButton();
        }

        private void OnDisable()
        {
            okButton.OnClick -= OnCloseEvent;
        }

        private void OnCloseEvent()
        {
            GameEvents.TutorialScreenCloseSignal.Invoke();
        }
    }
}
