using Civilization.Core.Interface;

namespace Civilization.GameLogic.UI
{
    public class SystemInputPanel : IPanel
    {
        public SystemInputPanel() : base("SystemInputPanel", true)
        {
        }
    }
}
