namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Events of the fort choosing panels as their services listen for them.
    /// </summary>
    public enum ChooseFortUIEvent
    {
        CLICK_FORT_ITEM = ChooseFortPanel.OnClickFortItemEvent,
        ClickFort = ChooseFortPanel.OnClickFortCityEvent,
        CLICK_FORT_MARCH = ChooseFortSurePanel.OnClickFunHandler,
    }
}
