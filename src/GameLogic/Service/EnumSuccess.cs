namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// Result code of a nobility reply: TRUE when the rank was raised.
    /// </summary>
    public enum EnumSuccess
    {
        TRUE = 1,
    }
}
