/*
 * Opens the user contract panel when the service starts, passing the start VarStore straight to
 * it. When the panel raises ON_PANEL_CLOSE, the service asks the UI service to close it. Stop
 * unhooks that listener, hides the panel and drops the reference, and Destroy destroys the panel.
 * Each of these steps runs only when its base call returns true.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.UI;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// Shows the user agreement and privacy policy; the panel's close button closes it.
    /// </summary>
    public class UserContractPanelService : BaseService
    {
        private UserContractPanel mPanel;

        public UserContractPanelService()
        {
        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                mPanel = Helper.GUI.ShowPanel<UserContractPanel>(varStore);
                // Stop removes this same handler, so the listener is attached only while the panel
                // is held in mPanel.
                mPanel.AddEventListener((int)UIEventID.ON_PANEL_CLOSE, OnCloseHandler);
                return true;
            }
            return false;
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                // mPanel is null if Start never showed the panel, and then Stop skips the unhook
                // and the hide.
                if (mPanel != null)
                {
                    mPanel.RemoveEventListener((int)UIEventID.ON_PANEL_CLOSE, OnCloseHandler);
                    Helper.GUI.HidePanel<UserContractPanel>();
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
                Helper.GUI.DestroyPanel<UserContractPanel>();
                return true;
            }
            return false;
        }

        private void OnCloseHandler(BubbleEventBase bEvent)
        {
            // The close request goes through the UI service and does not hide the panel here.
            API.UIService.Close<UserContractPanelService>();
        }
    }
}
