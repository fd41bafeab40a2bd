/*
 * Data asset with a level number, a list of presets and a difficulty level.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RopeSwinger.Stage
{
    public class LevelView : ScriptableObject
    {
        public int LevelNumber;
        public List<PresetView> Presets;
        public int DifficultyLevel;
    }
}
