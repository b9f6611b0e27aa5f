using Civilization.Core.Interface;

namespace Civilization.GameLogic.UI
{
    public class ConfirmChangeSoldierPanel : IPanel
    {
        public ConfirmChangeSoldierPanel() : base("ConfirmChangeSoldierPanel", true)
        {
        }
    }
}
