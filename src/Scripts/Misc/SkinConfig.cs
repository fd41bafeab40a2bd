/*
 * Asset listing the available skins, each of them a SkinData asset.
 */
using UnityEngine;

namespace RopeSwinger.Scripts.Misc
{
    [CreateAssetMenu(fileName = "SkinConfig", menuName = "RopeSwinger/SkinConfig")]
    public class SkinConfig : ScriptableObject
    {
        public SkinData[] Skins;
    }
}
