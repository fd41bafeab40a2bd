/*
 * Runs the base letter collection and then raises LetterQuestCollected, which GameController uses
 * to save the flag and play a sound.
 */
using HFramework.LetterCollection.Implementation.Game;

namespace RopeSwinger.Stage
{
    public class LetterQuestAsset : LetterGame2DAsset
    {
        public override void Collect()
        {
            base.Collect();
            GameEvents.LetterQuestCollected.Invoke();
        }
    }
}
