using Civilization.GameLogic.UI;

namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// Events the hero formation info panel passes on from its formation upgrade list.
    /// </summary>
    public enum EnumHeroInfoData
    {
        SWITCH_FORMATION = NewFormationUpgradeSubPanel.OnSwitchFormation,
        RESET_FORMATION = NewFormationUpgradeSubPanel.OnResetFormation,
    }
}
