/*
 * Config asset that decides which levels ask for a letter: from minLevel onward, once every
 * levelStepToUnlockNext levels.
 */
using HFramework.Config;
using HFramework.Utils.MinMaxRange;
using UnityEngine;

namespace RopeSwinger.Configs.Templates
{
    [CreateAssetMenu(menuName = "RopeSwinger/CustomLetterQuest")]
    public class CustomLetterQuest : AbstractConfig
    {
        [SerializeField] private int minLevel;
        [SerializeField] private int levelStepToUnlockNext;

        public bool ShouldAskForLetter(int level)
        {
            // Example: with minLevel 5 and step 3, levels 5, 8 and 11 pass, level 6 fails the
            // modulo test and level 2 fails the lower bound.
            return level >= minLevel && (level - minLevel) % levelStepToUnlockNext == 0;
        }
    }
}
