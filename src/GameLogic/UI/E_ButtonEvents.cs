namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Button events of the hero evolution and item use panels as their services listen for them.
    /// </summary>
    public enum E_ButtonEvents
    {
        Use = ItemUsePanel.ON_USE_ITEM,
        EvoHero = HeroEvoPanel.SEND_CSMSG_EVO_HERO,
    }
}
