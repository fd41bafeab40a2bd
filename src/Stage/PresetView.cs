/*
 * Grid metadata of one preset prefab in wall-tile units, with rows counted downward: its size,
 * opening cells and heights, difficulty and coin count.
 */
using RopeSwinger.Scripts.Misc;
using UnityEngine;

namespace RopeSwinger.Stage
{
    [System.Serializable]
    public class PresetView : MonoBehaviour
    {
        public Vector2Int Size;
        public Vector2Int EntrancePosition;
        public Vector2Int ExitPosition;
        public Vector2Int RespawnPosition;
        public int EntranceHeight;
        public int ExitHeight;
        public int Difficulty;
        public int Coins;
    }
}
