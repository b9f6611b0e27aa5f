namespace Civilization.GameLogic
{
    /// <summary>
    /// Leading value of the challenge army chooser's store. The chooser reads it as the march
    /// type, so Undefine (0) takes the fight layout with troops and level, as the other
    /// challenges send it.
    /// </summary>
    public static class SkipSortType
    {
        public const int Undefine = 0;
    }
}
