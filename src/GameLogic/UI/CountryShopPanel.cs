using Civilization.Core.Interface;

namespace Civilization.GameLogic.UI
{
    public class CountryShopPanel : IPanel
    {
        public CountryShopPanel() : base("CountryShopPanel", true)
        {
        }
    }
}
