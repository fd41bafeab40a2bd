/*
 * Scene component that holds every preset prefab plus one PresetGroup for each playable
 * difficulty. StageCreator and StageSegmentSwitcher read PresetViews, and StageCreator draws
 * random presets from the groups through GetGroup.
 */
using System;
using System.Collections.Generic;
using RopeSwinger.Scripts.Misc;
using UnityEngine;

namespace RopeSwinger.Stage
{
    public class PresetRepository : MonoBehaviour
    {
        public List<PresetView> PresetViews;
        public PresetGroup SuperEasyGroup;
        public PresetGroup EasyGroup;
        public PresetGroup MediumGroup;
        public PresetGroup HardGroup;
        public PresetGroup SuperHardGroup;

        private Dictionary<DifficultyLevel, PresetGroup> presetSets;

        /// <summary>
        /// The map copies the five group fields, so a group assigned through SetGroup reaches
        /// GetGroup only after OnEnable runs again.
        /// </summary>
        private void OnEnable()
        {
            presetSets = new Dictionary<DifficultyLevel, PresetGroup>
            {
                {DifficultyLevel.SuperEasy, SuperEasyGroup},
                {DifficultyLevel.Easy, EasyGroup},
                {DifficultyLevel.Medium, MediumGroup},
                {DifficultyLevel.Hard, HardGroup},
                {DifficultyLevel.VeryHard, SuperHardGroup},
            };
        }

        public PresetGroup GetGroup(DifficultyLevel difficulty)
        {
            // Undefined has no entry, so asking for it throws KeyNotFoundException.
            return presetSets[difficulty];
        }

        public void SetGroup(PresetGroup group)
        {
            switch (group.DifficultyLevel)
            {
                case DifficultyLevel.SuperEasy:
                    SuperEasyGroup = group;
                    break;
                case DifficultyLevel.Easy:
                    EasyGroup = group;
                    break;
                case DifficultyLevel.Medium:
                    MediumGroup = group;
                    break;
                case DifficultyLevel.Hard:
                    HardGroup = group;
                    break;
                case DifficultyLevel.VeryHard:
                    SuperHardGroup = group;
                    break;
                // Undefined is accepted and ignored, while a value outside the enum throws.
                case DifficultyLevel.Undefined:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
