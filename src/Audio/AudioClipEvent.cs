/*
 * Sound effects; AudioController picks a clip by this declaration order.
 */
namespace RopeSwinger.Audio
{
    public enum AudioClipEvent
    {
        LevelFinish,
        LetterQuestCollected,
        PlayerDeath,
        RopeAttached,
        CoinCollected,
        SuperCoinCollected
    }
}
