using Civilization.Core.Interface;

namespace Civilization.GameLogic.UI
{
    public class InformPlayerPanel : IPanel
    {
        public InformPlayerPanel() : base("InformPlayerPanel", true)
        {
        }
    }
}
