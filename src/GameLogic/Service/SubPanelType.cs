using Civilization.GameLogic.UI;

namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// Which page the lord panel opens the buff panel on: the player's own state is the role page.
    /// </summary>
    public enum SubPanelType
    {
        StateType = PlayerInfoHelper.InfoType.Role,
    }
}
