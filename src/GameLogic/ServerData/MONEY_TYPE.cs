namespace Civilization.GameLogic.ServerData
{
    /// <summary>
    /// Capital kinds a building upgrade is paid in: FOOD is the copper capital.
    /// </summary>
    public enum MONEY_TYPE
    {
        FOOD = CapitalType.CAPITAL_COPPRE,
    }
}
