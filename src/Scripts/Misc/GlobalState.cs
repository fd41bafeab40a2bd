/*
 * Player updates run in every game state except Pause, GameOver and LevelSummary.
 */
namespace RopeSwinger.Scripts.Misc
{
    public static class GlobalState
    {
        public static bool IsPlayerUpdateable(GameState gameState)
        {
            return gameState != GameState.Pause && gameState != GameState.GameOver && gameState != GameState.LevelSummary;
        }
    }
}
