using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.UI;

namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// The cover shown while the map waits to be cleared between alliance activities. It has no
    /// close button: AllianceActivityDataService opens and closes it as the curtain time runs.
    /// </summary>
    public class WaitforClearMapPanelService : BaseService
    {
        private WaitforClearMapPanel mPanel;

        public WaitforClearMapPanelService()
        {
        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                mPanel = Helper.GUI.ShowPanel<WaitforClearMapPanel>(varStore);
                return true;
            }
            return false;
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                if (mPanel != null)
                {
                    Helper.GUI.HidePanel<WaitforClearMapPanel>();
                    mPanel = null;
                }
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                Helper.GUI.DestroyPanel<WaitforClearMapPanel>();
                return true;
            }
            return false;
        }

        public void FreshUI()
        {
            if (mPanel != null)
            {
                mPanel.FreshUI();
            }
        }
    }
}
