namespace Civilization.GameLogic.Define
{
    /// <summary>
    /// The Type column of the PropAffect table.
    /// </summary>
    public enum DungeonEffectType
    {
        BreakLimit
    }
}
