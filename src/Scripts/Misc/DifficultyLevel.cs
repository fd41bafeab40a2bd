namespace RopeSwinger.Scripts.Misc
{
    /// <summary>
    /// Undefined stays last: StageCreator loops from SuperEasy up to it.
    /// </summary>
    public enum DifficultyLevel
    {
        SuperEasy,
        Easy,
        Medium,
        Hard,
        VeryHard,
        Undefined
    }
}
