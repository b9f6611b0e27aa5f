namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// The tabs of the menu bar that carry red points, numbered as the welfare panel's pages.
    /// </summary>
    public static class MenuLogic
    {
        public enum BarTabType
        {
            WelfareInvest = WelfarePanel.SubPanel.Invest,
            WelfareWeek = WelfarePanel.SubPanel.WeekReward,
            WelfareMonth = WelfarePanel.SubPanel.MonthReward,
        }
    }
}
