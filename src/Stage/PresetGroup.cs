/*
 * Hands out presets at random without repeats. A working copy of PresetViews is drained one random
 * pick at a time and refilled only once it is empty, so three presets come back once each before
 * any repeats. An empty PresetViews makes the index 0 lookup throw.
 */
using System.Collections.Generic;
using RopeSwinger.Scripts.Misc;
using UnityEngine;

namespace RopeSwinger.Stage
{
    [CreateAssetMenu(menuName = "RopeSwinger/PresetGroup")]
    public class PresetGroup : ScriptableObject
    {
        public DifficultyLevel DifficultyLevel;
        public List<PresetView> PresetViews;
        /// <summary>
        /// Working copy that the picks remove from; PresetViews itself is never changed.
        /// </summary>
        private List<PresetView> shuffledPresets;

        public PresetView GetRandom()
        {
            if (shuffledPresets == null || shuffledPresets.Count == 0)
            {
                shuffledPresets = new List<PresetView>(PresetViews);
            }

            int rand = Random.Range(0, shuffledPresets.Count);
            var view = shuffledPresets[rand];
            shuffledPresets.RemoveAt(rand);
            return view;
        }
    }
}
