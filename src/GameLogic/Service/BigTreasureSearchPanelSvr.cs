/*
 * Shows the treasure search panel while the service runs and closes the service through
 * API.UIService when the panel signals close. Start subscribes to the panel's close event and its
 * ShowedEventID event. Stop unsubscribes both before hiding the panel and clearing the reference,
 * and Destroy disposes of the panel once the base lifecycle allows it.
 */
using Civilization.GameLogic.UI;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;

using Civilization.GameLogic.ServerData;

/***
 * 
 * @Desc: 藏宝界面服务
 * 
 * **/
namespace Civilization.GameLogic.Service
{
    public class BigTreasureSearchPanelSvr : BaseService
    {
        private BigTreasureSearchPanel mPanel;

        public BigTreasureSearchPanelSvr()
            : base()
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
                // The panel is opened only after the base class has switched to running, and it
                // receives the same start arguments unchanged.
                mPanel = Helper.GUI.ShowPanel<BigTreasureSearchPanel>(varStore);
                mPanel.AddEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
                mPanel.AddEventListener(BigTreasureSearchPanel.ShowedEventID, OnAfterShow);
                return true;
            }

            return false;
        }

        private void OnAfterShow(BubbleEventBase bEvent)
        {
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                // Listeners are removed in the same pairing as they were added in Start, so the
                // hidden panel keeps no references to this service.
                mPanel.RemoveEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
                mPanel.RemoveEventListener(BigTreasureSearchPanel.ShowedEventID, OnAfterShow);

                Helper.GUI.HidePanel<BigTreasureSearchPanel>();
                mPanel = null;
                return true;
            }

            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                // Runs only when base.Destroy accepts the call, which requires the service to be
                // stopped, so the panel is already hidden at this point.
                Helper.GUI.DestroyPanel<BigTreasureSearchPanel>();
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
            // Closing goes through the UI service, which drives Stop, instead of hiding the panel
            // here.
            API.UIService.Close<BigTreasureSearchPanelSvr>();
        }
    }
}
