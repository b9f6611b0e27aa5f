using Civilization.Core.Interface;

namespace Civilization.GameLogic.UI
{
    public class CommonCardPanel : IPanel
    {
        public CommonCardPanel() : base("CommonCardPanel", true)
        {
        }
    }
}
