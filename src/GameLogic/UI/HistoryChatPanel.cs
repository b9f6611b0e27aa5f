using Civilization.Core.Interface;

namespace Civilization.GameLogic.UI
{
    public class HistoryChatPanel : IPanel
    {
        public HistoryChatPanel() : base("HistoryChatPanel", true)
        {
        }
    }
}
