namespace Civilization.GameLogic
{
    /// <summary>
    /// Yes/no flags of the config tables: 1 lets the thing through.
    /// </summary>
    public enum Flag
    {
        Pass = 1,
    }
}
