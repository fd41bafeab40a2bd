/*
 * Maps each playable difficulty to the RandomLevelsPresetData recipe that StageCreator uses when
 * it generates a level that has no handcrafted version.
 */
using System.Collections.Generic;
using RopeSwinger.Scripts.Misc;
using UnityEngine;

namespace RopeSwinger.Configs.Templates
{
    [CreateAssetMenu(menuName = "RopeSwinger/RandomLevelSetup")]
    public class RandomLevelSetup : ScriptableObject
    {
        [SerializeField] private RandomLevelsPresetData veryEasy;
        [SerializeField] private RandomLevelsPresetData easy;
        [SerializeField] private RandomLevelsPresetData medium;
        [SerializeField] private RandomLevelsPresetData hard;
        [SerializeField] private RandomLevelsPresetData veryHard;

        private Dictionary<DifficultyLevel, RandomLevelsPresetData> randomPresetSetup;
        
        /// <summary>
        /// Unity calls OnEnable when the asset loads, so the map is built from the five serialized
        /// fields at that moment, and later field changes reach it only on the next OnEnable.
        /// </summary>
        private void OnEnable()
        {
            randomPresetSetup = new Dictionary<DifficultyLevel, RandomLevelsPresetData>()
            {
                {DifficultyLevel.SuperEasy, veryEasy},
                {DifficultyLevel.Easy, easy},
                {DifficultyLevel.Medium, medium},
                {DifficultyLevel.Hard, hard},
                {DifficultyLevel.VeryHard, veryHard}
            };
        }

        public RandomLevelsPresetData GetProperPresetSetup(DifficultyLevel difficultyLevel)
        {
            // Undefined has no entry, so asking for it throws KeyNotFoundException.
            return randomPresetSetup[difficultyLevel];
        }
    }
}
