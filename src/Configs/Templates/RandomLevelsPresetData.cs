/*
 * Recipe for a generated level: its own difficulty plus a list in which each entry asks for one
 * random preset of that difficulty.
 */
using System.Collections.Generic;
using RopeSwinger.Scripts.Misc;
using UnityEngine;

namespace RopeSwinger.Configs.Templates
{
    [CreateAssetMenu(menuName = "RopeSwinger/RandomLevelsPresetData")]
    public class RandomLevelsPresetData : ScriptableObject
    {
        [SerializeField] private DifficultyLevel levelDifficulty;
        /// <summary>
        /// Duplicates count and order is irrelevant: [Easy, Hard, Easy] yields two Easy presets and
        /// one Hard preset.
        /// </summary>
        [SerializeField] private List<DifficultyLevel> presetsDifficulty;
        
        public DifficultyLevel LevelDifficulty => levelDifficulty;
        public List<DifficultyLevel> PresetsDifficulty => presetsDifficulty;
    }
}
