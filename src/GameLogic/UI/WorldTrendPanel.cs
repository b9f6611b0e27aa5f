using Civilization.Core.Interface;

namespace Civilization.GameLogic.UI
{
    public class WorldTrendPanel : IPanel
    {
        public WorldTrendPanel() : base("WorldTrendPanel", true)
        {
        }
    }
}
