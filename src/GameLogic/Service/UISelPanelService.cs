using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.UI;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// The option list that CommonUIHelper brings up: it stays started and shows the panel with
    /// each list of (title, action, red point) triples, hiding it when an option runs or the panel
    /// is closed.
    /// </summary>
    public class UISelPanelService : BaseService
    {
        private UISelPanel mPanel;

        public UISelPanelService()
        {
        }

        public void ShowSelPanel(VarStore varStore)
        {
            if (mPanel == null)
            {
                mPanel = Helper.GUI.ShowPanel<UISelPanel>(varStore);
                mPanel.AddEventListener((int)UIEventID.ON_PANEL_CLOSE, OnCloseHandler);
            }
            else
            {
                Helper.GUI.ShowPanel<UISelPanel>(varStore);
            }
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                HidePanel();
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                Helper.GUI.DestroyPanel<UISelPanel>();
                return true;
            }
            return false;
        }

        private void HidePanel()
        {
            if (mPanel != null)
            {
                mPanel.RemoveEventListener((int)UIEventID.ON_PANEL_CLOSE, OnCloseHandler);
                Helper.GUI.HidePanel<UISelPanel>();
                mPanel = null;
            }
        }

        private void OnCloseHandler(BubbleEventBase bEvent)
        {
            HidePanel();
        }
    }
}
