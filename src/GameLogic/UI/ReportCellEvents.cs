namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Clicks of a report row as the report lists listen for them.
    /// </summary>
    public enum UiEventType
    {
        ClickItem = BattleReportPanel.CLICK_RECT_ITEM,
        ClickArrow = BattleReportPanel.CLICK_ITEM_SUBARROW,
    }
}
