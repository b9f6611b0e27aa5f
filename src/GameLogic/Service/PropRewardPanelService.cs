/*
 * Shows the prop reward panel above other panels, passing Start's store straight through, and
 * closes its own service when the panel raises its close event. Starting it first closes the
 * battle demo panel service. Stop detaches the close listener, hides the panel and clears the
 * reference.
 */
using Civilization.GameLogic.UI;
using Civilization.Launch.Event;
using Civilization.Core.Var;
using Civilization.Core.Helpers;
using Civilization.Launch.Delegate;
namespace Civilization.GameLogic.Service
{
    public class PropRewardPanelService : BaseService
    {
        PropRewardPanel mPanel;
        public PropRewardPanelService() : base()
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
                // The battle demo service is closed before the reward panel is shown.
                API.UIService.Close<BattleDemoPanelService>();
                mPanel = Helper.GUI.ShowPanelHigher<PropRewardPanel>(varStore);
                mPanel.AddEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
                return true;
            }
            return false;
        }
        public override bool Stop()
        {
            if (base.Stop())
            {
                mPanel.RemoveEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
                Helper.GUI.HidePanel<PropRewardPanel>();
                mPanel = null;
                return true;
            }
            return false;
        }
        public override bool Destroy()
        {
            if (base.Destroy())
            {
                Helper.GUI.DestroyPanel<PropRewardPanel>();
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

        /// <summary>
        /// Routes the panel's close event back through the UI service for this service type instead
        /// of hiding the panel directly.
        /// </summary>
        void OnCloseHandler(BubbleEventBase bEvent)
        {
            API.UIService.Close<PropRewardPanelService>();
        }
        private void OnAfterShowPanel(BubbleEventBase bEvent)
        {                           
            UpdateUI();
        }

        void UpdateUI()
        {
   
        }
    }
}
