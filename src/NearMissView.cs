/*
 * Shows one near-miss message. Play moves it, tints it with the given color while keeping the
 * current alpha, picks a sentence and runs a fade sequence; IsDone tells the pool when the view is
 * free.
 */
using System.Collections.Generic;
using DG.Tweening;
using RopeSwinger.Utils;
using TMPro;
using UnityEngine;

namespace RopeSwinger
{
    public class NearMissView : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI effectText;
        [SerializeField] private RectTransform rect;
        [TextArea(3, 5)] [SerializeField] private List<string> sentences;
        [SerializeField] private float fadeInTime;
        [SerializeField] private float fadeOutTime;
        [SerializeField] private float animationTime;
        [SerializeField] private Color startColor;

        private Sequence sequence;

        public void Play(Color color, Vector3 pos, Vector2 direction)
        {
            rect.position = pos;
            effectText.color = new Color(color.r, color.g, color.b, effectText.color.a);
            effectText.text = sentences.GetRandom();
            sequence = DOTween.Sequence();
            sequence.Insert(0, effectText.DOFade(1, fadeInTime));
            // With fadeIn 0.2, fadeOut 0.3 and animationTime 1, the text is fully visible from 0.2
            // to 0.7 s and gone at 1 s.
            sequence.Insert(animationTime - fadeOutTime, effectText.DOFade(0, fadeOutTime));
        }

        public bool IsDone()
        {
            // A view that has never played counts as free.
            return sequence == null || sequence.IsPlaying() == false;
        }

        private void OnEnable()
        {
            effectText.color = startColor;
        }
    }
}
