/*
 * Plain serializable records for levels, presets and obstacles. LevelModel is what StageCreator
 * saves so that a generated level can be rebuilt later.
 */
namespace RopeSwinger.Models
{
    [System.Serializable]
    public class LevelModel
    {
        public int LevelNumber;
        /// <summary>
        /// Preset asset names, each followed by ';', as in "A;B;".
        /// </summary>
        public string PresetNames;
        public int DifficultyLevel;
    }
    
    [System.Serializable]
    public class ObstacleModel
    {
        public string Type;
        public int X;
        public int Y;
        public int Width;
        public int Height;
    }

    [System.Serializable]
    public class PresetModel
    {
        public string Name;
        public int Difficulty;
        public int Width;
        public int Height;

        public ObstacleModel[] Obstacles;
    }
}
