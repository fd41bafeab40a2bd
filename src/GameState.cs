/*
 * Overall game modes: menu, play, game over, finish, summary, pause.
 */
namespace RopeSwinger
{
    public enum GameState
    {
        MenuIdle,
        Gameplay,
        GameOver,
        FinishAnimation,
        LevelSummary,
        Pause
    }
}
