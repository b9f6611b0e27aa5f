namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Events of the panels' sub views as their panels listen for them.
    /// </summary>
    public enum ViewEvent
    {
        HavingGeneralHeroFilterSubPanel_TogglesClicked = HeroFilterSubPanel.ON_CLICK_FILTER,
    }
}
