/*
 * Shows the account-deactivation panel while this service runs and closes the service when that
 * panel reports it was closed. Start opens the panel with the given store and subscribes to its
 * close event. Stop unsubscribes, hides the panel and drops the reference, and Destroy destroys
 * the panel. Each step runs only when the base class accepts the state change.
 */
using Civilization.Core.Var;
using Civilization.Core.Helpers;
using Civilization.GameLogic.UI;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.Service
{
    public class DeactivateAccountPanelService:BaseService
    {
        private DeactivateAccountPanel mPanel;
        public DeactivateAccountPanelService()
        {
        }

        public override bool Create()
        {
            if (base.Create())
            {
                return true;
            }
            return false;
        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                mPanel = Helper.GUI.ShowPanel<DeactivateAccountPanel>(varStore);
                // The close listener is removed in Stop, so a panel that is started and stopped
                // repeatedly keeps at most this one subscription.
                mPanel.AddEventListener(DispatchEventDefine.UIEVENT_CLOSE,OnCloseHandler);
                return true;
            }
            return false;
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                mPanel.RemoveEventListener(DispatchEventDefine.UIEVENT_CLOSE,OnCloseHandler);
                Helper.GUI.HidePanel<DeactivateAccountPanel>();
                mPanel = null;
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                Helper.GUI.DestroyPanel<DeactivateAccountPanel>();
                return true;
            }
            return false;
        }

        public override bool Reset()
        {
            if (base.Reset())
            {
                return true;
            }
            return false;
        }

        void OnCloseHandler(BubbleEventBase bEvent)
        {
            // Closing goes through the UI service, not straight to the panel, so the service runs
            // its own Stop and the panel is hidden there.
            API.UIService.Close<DeactivateAccountPanelService>();
        }
    }
}
