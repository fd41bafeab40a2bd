/*
 * Asset bundling the sprites and colors of one visual theme, identified by ThemeType. StageCreator
 * picks one theme per level and broadcasts it, and Water, Wave and Vortex read their fields from
 * it.
 */
using RopeSwinger.Scripts.Misc;
using UnityEngine;

namespace RopeSwinger.Configs.Templates
{
    [CreateAssetMenu(fileName = "LevelTheme", menuName = "RopeSwinger/LevelTheme")]
    public class LevelThemeData : ScriptableObject
    {
        public LevelThemeType ThemeType;
        
        public Sprite Tile;
        public Sprite Background;
        public Sprite Foreground;
        public Sprite Water;
        public Color LavaParticlesStartColor;
        public Color LavaParticlesEndColor;
        public Color WavesColor;
        public Color VortexColorOne;
        public Color VortexColorTwo;
    }
}
