/*
 * Runs the hero soldier unlock panel. Start reads the General at index 0 of the start store, shows
 * the panel with ShowPanel and listens for close and button clicks. A click becomes a HeroCardInfo
 * unlock request that carries the general's strUID and the id from the click data. Stop removes
 * both listeners and hides the panel.
 */
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.UI;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.Service
{
    public class HeroSoldierUnLockPanelService : BaseService
    {
        private HeroSoldierUnLockPanel mPanel;
        private General mGeneral;
        public HeroSoldierUnLockPanelService() { }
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
                // The General must be at index 0, because each unlock click reads mGeneral.strUID.
                mGeneral = varStore.GetObject(0) as General;
                mPanel = Helper.GUI.ShowPanel<HeroSoldierUnLockPanel>(varStore);
                mPanel.AddEventListener(EventDefine.CLOSED, OnCloseHandler);
                mPanel.AddEventListener(EventDefine.CLICK_BUTTON, OnSoldierUnlockHandler);
                return true;
            }
            return false;
        }

        private void OnSoldierUnlockHandler(BubbleEventBase bEvent)
        {
            UIEvent e = bEvent as UIEvent;
            if (e != null)
            {
                // The click data holds an int id, then a string uid, then an int soldier type, and
                // is read in that order.
                int id = e.data.GetInt();
                string uid = e.data.GetString();
                int soldierType = e.data.GetInt();
                // The request holds the unlock sub-message, the held general's strUID and the
                // clicked id; unlike the other requests in these services, the click data is not
                // appended.
                VarStore varStore = VarStore.CreateVarStore();
                varStore.AddInt((int)HeroCardInfoPanelService.CS_SUB_MSG.CS_SUB_MSG_SOLDIER_UNLOCK);
                varStore.AddString(mGeneral.strUID);
                varStore.AddInt(id);
                Helper.Net.SendCustom((int)C2GS.HeroCardInfo, varStore);
            }
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                // The two listeners removed here are the two added in Start.
                mPanel.RemoveEventListener(EventDefine.CLOSED, OnCloseHandler);
                mPanel.RemoveEventListener(EventDefine.CLICK_BUTTON, OnSoldierUnlockHandler);
                Helper.GUI.HidePanel<HeroSoldierUnLockPanel>();
                mPanel = null;
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                Helper.GUI.DestroyPanel<HeroSoldierUnLockPanel>();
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
            API.UIService.Close<HeroSoldierUnLockPanelService>();
        }
    }
}
