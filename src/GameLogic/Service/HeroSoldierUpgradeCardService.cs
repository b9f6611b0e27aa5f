/*
 * Runs the hero soldier upgrade card panel. Start reads the General and the soldier type from the
 * start store, shows the panel, listens for close and confirm clicks, fills the panel once and
 * subscribes to general data change events. Each change event schedules a refill one frame later,
 * in which GeneralInfoService supplies the upgrade cards for the held general and soldier type.
 * Confirm clicks go out as HeroCardInfo upgrade requests. Stop removes the listeners, hides the
 * panel and cancels any pending refill.
 */
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Core.Net;
using Civilization.Core.Var;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.UI;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using System.Collections.Generic;

namespace Civilization.GameLogic.Service
{
    public class HeroSoldierUpgradeCardService : BaseService
    {
        private General mGeneral;
        private HeroSoldierUpgradeCardPanel mPanel;
        /// <summary>
        /// Read from index 1 of the start store; it is used both to pick the upgrade cards and in
        /// the upgrade request.
        /// </summary>
        private int mSoldierType;
        public HeroSoldierUpgradeCardService() { }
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
                mGeneral = varStore.GetObject() as General;
                mSoldierType = varStore.GetInt(1);
                mPanel = Helper.GUI.ShowPanel<HeroSoldierUpgradeCardPanel>(varStore);
                mPanel.AddEventListener(EventDefine.CLOSED, OnCloseHandler);
                mPanel.AddEventListener(HeroSoldierUpgradeCardPanel.CLICK_SURE, OnClickSureHandler);
                // The first fill runs only after mPanel is assigned, because SetCardInfos is
                // called on it.
                this.OnNextFrameExecute(null);
                API.Event.Add(EventDefine.GeneralInfoDataView_Change, OnGeneralInfoChange);
                return true;
            }
            return false;
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                mPanel.RemoveEventListener(EventDefine.CLOSED, OnCloseHandler);
                mPanel.RemoveEventListener(HeroSoldierUpgradeCardPanel.CLICK_SURE, OnClickSureHandler);
                Helper.GUI.HidePanel<HeroSoldierUpgradeCardPanel>();
                mPanel = null;
                API.Event.Remove(EventDefine.GeneralInfoDataView_Change, OnGeneralInfoChange);
                // Cancels a refill queued by OnGeneralInfoChange, since OnNextFrameExecute would
                // otherwise use mPanel after it has been set to null.
                API.NextFrame.Remove(OnNextFrameExecute);
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                Helper.GUI.DestroyPanel<HeroSoldierUpgradeCardPanel>();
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
            API.UIService.Close<HeroSoldierUpgradeCardService>();
        }
        private void OnClickSureHandler(BubbleEventBase bEvent)
        {
            UIEvent e = bEvent as UIEvent;
            if (e != null)
            {
                VarStore varStore = VarStore.CreateVarStore();
                // The packet order is the upgrade sub-message, the general's strUID, the soldier
                // type, and then the appended click data.
                varStore.AddInt((int)HeroCardInfoPanelService.CS_SUB_MSG.CS_SUB_MSG_SOLDIER_UPGRADE);
                varStore.AddString(mGeneral.strUID);
                varStore.AddInt(mSoldierType);
                varStore.Append(e.data);
                Helper.Net.SendCustom((int)C2GS.HeroCardInfo, varStore);
            }
        }
        private void OnGeneralInfoChange(ObjectEvent oEvent)
        {
            // A refill is scheduled only while the panel is shown.
            if (mPanel != null)
            {
                API.NextFrame.Add(1, OnNextFrameExecute, null);
            }
        }
        private void OnNextFrameExecute(VarStore varStore)
        {
            if (API.DataService.StateRunning<GeneralInfoService>())
            {
                // Nothing is refreshed unless GeneralInfoService is running; the returned list is
                // copied into an array for the panel.
                List<General> list = API.DataService.Get<GeneralInfoService>().GetSoldierUpgrade(mGeneral, mSoldierType);
                mPanel.SetCardInfos(list.ToArray());
            }
        }
    }
}
