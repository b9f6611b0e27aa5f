/*
 * Shows the repayment panel while the service is running, passing the start arguments straight to
 * it. It listens for the panel's close event to close itself through API.UIService. Stop removes
 * that listener and hides the panel, and Destroy disposes of it after the base lifecycle check
 * passes.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Service;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;

/***
 * 
 * @Desc: 证券还款服务
 * 
 * **/
namespace Civilization.GameLogic.Service
{
    public class BourseRepayPanelService : BaseService
    {
        private BourseRepayPanel mPanel;

        public BourseRepayPanelService() : base()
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
                // Opened only after base.Start succeeds, so a repeated Start cannot open a second
                // panel or add a second listener.
                mPanel = Helper.GUI.ShowPanel<BourseRepayPanel>(varStore);
                mPanel.AddEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
                return true;
            }

            return false;
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                // The listener is removed before hiding so the close event cannot re-enter a
                // service that is already stopping.
                mPanel.RemoveEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
                Helper.GUI.HidePanel<BourseRepayPanel>();
                mPanel = null;
                return true;
            }

            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                // Disposal requires a stopped service, because base.Destroy refuses while the
                // status is running.
                Helper.GUI.DestroyPanel<BourseRepayPanel>();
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
            API.UIService.Close<BourseRepayPanelService>();
        }
    }
}
