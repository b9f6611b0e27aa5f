/*
 * Shows the BindPhonePanel, passing the start arguments straight through. When the panel raises
 * its close event, the service closes itself through the UI service. Stop unhooks that listener,
 * hides the panel and clears the reference. Destroy destroys the panel. Create and Reset only
 * defer to the base class.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.UI;
using Civilization.Launch.Define;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.Service
{
    public class BindPhonePanelService : BaseService
    {
        //UI
        private BindPhonePanel mPanel;

        public BindPhonePanelService()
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

                // The panel is shown whenever base.Start succeeds, even when varStore is null.
                mPanel = Helper.GUI.ShowPanel<BindPhonePanel>(varStore);
                mPanel.AddEventListener(DispatchEventDefine.UIEVENT_CLOSE,OnCloseHandler);
                return true;
            }
            return false;
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                // Relies on Start having shown the panel, because mPanel is used here without a
                // null check.
                mPanel.RemoveEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
                Helper.GUI.HidePanel<BindPhonePanel>();
                mPanel = null;

                return true;
            }
            return false;
        }
         
        public override bool Destroy()
        {
            if (base.Destroy())
            {

                Helper.GUI.DestroyPanel<BindPhonePanel>();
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
            API.UIService.Close<BindPhonePanelService>();
        }
    }
}
