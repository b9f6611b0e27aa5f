using Civilization.Core.Interface;

namespace Civilization.GameLogic.UI
{
    public class ShopArenaPanel : IPanel
    {
        public ShopArenaPanel() : base("ShopArenaPanel", true)
        {
        }
    }
}
