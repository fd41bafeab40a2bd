/*
 * One skin: the character sprite, the rope sprite and the width used to draw the rope.
 */
using UnityEngine;

namespace RopeSwinger.Scripts.Misc
{
    [CreateAssetMenu(menuName = "RopeSwinger/SkinData")]
    public class SkinData : ScriptableObject
    {
        public Sprite Character;
        public Sprite Rope;
        public float RopeWidth;
    }
}
