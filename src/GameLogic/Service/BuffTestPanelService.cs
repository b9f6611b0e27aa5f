/*
 * Shows the BuffTestPanel with the start arguments and closes its own service through the UI
 * service when the panel raises its close event. Stop unhooks the listener, hides the panel and
 * clears the reference. Destroy destroys the panel.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.UI;
using Civilization.Launch.Define;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.Service
{
    public class BuffTestPanelService : BaseService
    {
        //UI
        private BuffTestPanel mPanel;

        public BuffTestPanelService()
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
                // Shown whenever base.Start succeeds, including with a null varStore.
                mPanel = Helper.GUI.ShowPanel<BuffTestPanel>(varStore);
                mPanel.AddEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);

                return true;
            }
            return false;
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                // Relies on Start having set mPanel, because it is used here without a null check.
                mPanel.RemoveEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
                Helper.GUI.HidePanel<BuffTestPanel>();
                mPanel = null;

                return true;
            }
            return false;
        }
         
        public override bool Destroy()
        {
            if (base.Destroy())
            {
                Helper.GUI.DestroyPanel<BuffTestPanel>();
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

        private void OnCloseHandler(BubbleEventBase bEvent)
        {
            // Closes this service by type through the UI service.
            API.UIService.Close<BuffTestPanelService>();
        }
    }
}
