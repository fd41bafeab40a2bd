/*
 * Player modes: none, idle, flying, swinging, or animating.
 */
namespace RopeSwinger
{
    public enum PlayerState
    {
        None,
        Idle,
        Flying,
        Swinging,
        Animating
    }
}
