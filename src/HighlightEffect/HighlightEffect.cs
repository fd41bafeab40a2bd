/*
 * Tuning asset shared by the highlight views: fade-in and fade-out durations, the peak alpha that
 * HighlightView fades its sprite to, and the word bank the text views draw from.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RopeSwinger.HighlightEffect
{
    [CreateAssetMenu(menuName = "RopeSwinger/Effects/HighlightEffect")]
    public class HighlightEffect : ScriptableObject
    {
        [SerializeField] private float inTime;
        [SerializeField] private float outTime;
        [SerializeField] private float topValue;
        [SerializeField] private List<string> wordBank;

        public float InTime => inTime;

        public float OutTime => outTime;

        public float TopValue => topValue;

        public List<string> WordBank => wordBank;
    }
}
