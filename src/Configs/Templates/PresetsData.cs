/*
 * Config asset holding serialized PresetModel entries, each with a preset's size, difficulty and
 * obstacles.
 */
using HFramework.Config;
using RopeSwinger.Models;
using UnityEngine;

namespace RopeSwinger.Configs.Templates
{
    [CreateAssetMenu(fileName = "PresetsData", menuName = "RopeSwinger/PresetsData")]
    public class PresetsData : AbstractConfig
    {
        public PresetModel[] PresetModels;
    }
}
