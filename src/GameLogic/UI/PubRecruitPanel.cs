using Civilization.Core.Interface;

namespace Civilization.GameLogic.UI
{
    public class PubRecruitPanel : IPanel
    {
        public PubRecruitPanel() : base("PubRecruitPanel", true)
        {
        }
    }
}
