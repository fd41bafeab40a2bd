/*
 * Config asset holding a serialized array of LevelModel entries, one for each configured level.
 */
using HFramework.Config;
using RopeSwinger.Models;
using UnityEngine;

namespace RopeSwinger.Configs.Templates
{
    [CreateAssetMenu(fileName = "LevelData", menuName = "RopeSwinger/LevelData")]
    public class LevelData : AbstractConfig
    {
        public LevelModel[] LevelModels;
    }
}
