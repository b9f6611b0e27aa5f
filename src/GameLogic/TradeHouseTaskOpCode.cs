namespace Civilization.GameLogic
{
    /// <summary>
    /// Leading op code of the trade house task request: hand the task in, or exchange it.
    /// </summary>
    public enum TradeHouseTaskOpCode
    {
        SUBMIT_OR_EXCHANGE_TASK_SUBMIT = 0,
        SUBMIT_OR_EXCHANGE_TASK_EXCHANGE = 1,
    }
}
