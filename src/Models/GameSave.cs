using System.Collections.Generic;
using UnityEngine;

namespace RopeSwinger.Models
{
    /// <summary>
    /// The whole custom save that SaveController reads and writes through HApi.Gameplay.
    /// </summary>
    [System.Serializable]
    public class GameSave
    {
        public int CurrentLevel;
        public LevelModel LastLevelModel;
        public int TutorialWindowDisplayCount;
        public int LastScore;
        public int LevelStreak;
        public bool LetterCollected;
        public List<Vector2> DeathStrainPositions = new List<Vector2>();
        public int CurrentLevelDeaths;
        public bool TutorialPassed;
        public int LastLevelDifficulty;
    }
}
