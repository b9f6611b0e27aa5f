namespace Civilization.GameLogic
{
    /// <summary>
    /// World numbers the role's WorldType is compared with.
    /// </summary>
    public enum WorldType
    {
        ORDER_ELEVEN = 11,
    }
}
