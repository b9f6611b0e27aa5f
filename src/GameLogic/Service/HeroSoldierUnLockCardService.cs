/*
 * Keeps a General (the start store's object) and a soldier type (index 1) for building soldier
 * unlock requests, and shows no panel of its own. Start runs the next-frame check once and
 * subscribes to general data change events. Stop removes that subscription and any pending
 * next-frame call. OnClickSureHandler builds a HeroCardInfo unlock request from the held general's
 * strUID, the soldier type and the click data.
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
    public class HeroSoldierUnLockCardService : BaseService
    {
        /// <summary>
        /// Set in Start; its strUID is written into the unlock request, so a request needs Start to
        /// have stored a General first.
        /// </summary>
        private General mGeneral;
        private int mSoldierType;
        public HeroSoldierUnLockCardService() { }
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
                OnNextFrameExecute(null);
                API.Event.Add(EventDefine.GeneralInfoDataView_Change, OnGeneralInfoChange);
                return true;
            }
            return false;
        }
        public override bool Stop()
        {
            if (base.Stop())
            {
                // Removing the pending next-frame call keeps it from running after the service has
                // stopped.
                API.Event.Remove(EventDefine.GeneralInfoDataView_Change, OnGeneralInfoChange);
                API.NextFrame.Remove(OnNextFrameExecute);
                return true;
            }
            return false;
        }

        private void OnClickSureHandler(BubbleEventBase bEvent)
        {
            UIEvent e = bEvent as UIEvent;
            if (e != null)
            {
                // The packet order is the unlock sub-message, the general's uid string, the
                // soldier type, and then the appended click data.
                VarStore varStore = VarStore.CreateVarStore();
                varStore.AddInt((int)HeroCardInfoPanelService.CS_SUB_MSG.CS_SUB_MSG_SOLDIER_UNLOCK);
                varStore.AddString(mGeneral.strUID);
                varStore.AddInt(mSoldierType);
                varStore.Append(e.data);
                Helper.Net.SendCustom((int)C2GS.HeroCardInfo, varStore);
            }
        }
        /// <summary>
        /// Unlike the panel services, Destroy here has no panel to remove.
        /// </summary>
        public override bool Destroy()
        {
            if (base.Destroy())
            {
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
        }
        private void OnGeneralInfoChange(ObjectEvent oEvent)
        {

        }
        private void OnNextFrameExecute(VarStore varStore)
        {
            if (API.DataService.StateRunning<GeneralInfoService>())
            {
            }
        }
    }
}
