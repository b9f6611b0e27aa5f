namespace Civilization.GameLogic
{
    /// <summary>
    /// Sub-codes of the war warning request (323): 1 queries the effect at a position, as the
    /// war warning panel sends it.
    /// </summary>
    public enum C2SWarWarnSubMsg
    {
        CONSULT = 1,
    }
}
