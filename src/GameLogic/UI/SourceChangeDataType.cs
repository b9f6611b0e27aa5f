namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// State of a cost icon by currency, as the HeroMoney grade gives it (1 copper, 2 silver).
    /// </summary>
    public enum SourceChangeDataType
    {
        SCDT_COPPERCOIN = 1,
    }
}
