namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Events the growth foundation sub panel sends to the welfare panel.
    /// </summary>
    public enum SubFoundationSubPanelEvent
    {
        ClickBuy = WelfarePanel.OnFoundationBuyEvent,
    }
}
