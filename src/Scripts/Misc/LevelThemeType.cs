/*
 * Selects one of three level themes by name.
 */
namespace RopeSwinger.Scripts.Misc
{
    public enum LevelThemeType
    {
        ThemeOne,
        ThemeTwo,
        ThemeThree
    }
}
