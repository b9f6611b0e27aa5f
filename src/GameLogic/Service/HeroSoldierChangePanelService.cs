/*
 * Runs the hero soldier change panel. Start shows the panel and listens for its close and
 * button-click events, and Stop removes both listeners, hides the panel and clears the reference.
 * A button click is forwarded to the server as a HeroCardInfo custom message whose first int is
 * the soldier-change sub-message, followed by the data the panel put on the click event. A close
 * event asks the UI service to close this service.
 */
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.Service
{
    public class HeroSoldierChangePanelService : BaseService
    {
        private HeroSoldierChangePanel mPanel;
        public HeroSoldierChangePanelService() { }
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
                mPanel = Helper.GUI.ShowPanelHigh<HeroSoldierChangePanel>(varStore, true);
                mPanel.AddEventListener(EventDefine.CLOSED, OnCloseHandler);
                mPanel.AddEventListener(EventDefine.CLICK_BUTTON, OnSoldierChangeHandler);
                return true;
            }
            return false;
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                // Stop relies on mPanel from Start; the two listeners removed here are the two
                // added there.
                mPanel.RemoveEventListener(EventDefine.CLOSED, OnCloseHandler);
                mPanel.RemoveEventListener(EventDefine.CLICK_BUTTON, OnSoldierChangeHandler);
                Helper.GUI.HidePanel<HeroSoldierChangePanel>();
                mPanel = null;
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                Helper.GUI.DestroyPanel<HeroSoldierChangePanel>();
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
            API.UIService.Close<HeroSoldierChangePanelService>();
        }
        private void OnSoldierChangeHandler(BubbleEventBase bEvent)
        {
            UIEvent e = bEvent as UIEvent;
            if(e != null)
            {
                VarStore varStore = VarStore.CreateVarStore();
                // Writing the sub-message id before appending the click data makes it the first
                // int in the packet.
                varStore.AddInt((int)HeroCardInfoPanelService.CS_SUB_MSG.CS_SUB_MSG_SOLDIER_CHANGE);
                varStore.Append(e.data);
                Helper.Net.SendCustom((int)C2GS.HeroCardInfo, varStore);
            }
        }
    }
}
