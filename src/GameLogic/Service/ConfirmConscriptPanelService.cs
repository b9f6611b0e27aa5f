/*
 * Drives the ConfirmConscriptPanel for a fort at a map position given to Start as ints 0 and 1 of
 * its VarStore. Start shows the panel, listens for its close, confirm and after-show events, and
 * registers a WCS_WAR_FORT network callback; Stop removes these, hides the panel and drops the
 * reference, and Destroy destroys the panel. After the panel reports it has shown, a recruit-info
 * query for the position is sent, and the reply fills the panel with cost and remaining time.
 * Confirming sends a conscript request, and closing asks UIService to close this service.
 */
using UnityEngine;
using Civilization.Launch.Event;
using Civilization.Launch.Delegate;
using Civilization.Core.Var;
using Civilization.Core.Helpers;
using Civilization.GameLogic.UI;
using Civilization.Core.Net;
using Civilization.GameLogic.Net;

namespace Civilization.GameLogic.Service
{
    public class ConfirmConscriptPanelService : BaseService
    {
        private ConfirmConscriptPanel mPanel;
        private int mPosX;
        private int mPosY;

        public ConfirmConscriptPanelService()
        {

        }

        public override bool Create()
        {
            if (base.Create() == true)
            {

                return true;
            }
            return false;
        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                // Start needs a non-null store with x at index 0 and y at index 1; the same store
                // is also passed to the panel.
                mPosX = varStore.GetInt(0);
                mPosY = varStore.GetInt(1);
                /// get panel
                mPanel = Helper.GUI.ShowPanel<ConfirmConscriptPanel>(varStore);
                mPanel.AddEventListener(UI.ConfirmConscriptPanelEvent.CONFIRMCONSCRIPT_CLOSE, OnCloseHandler);
                mPanel.AddEventListener(UI.ConfirmConscriptPanelEvent.CONFIRMCONSCRIPT_CONFIRM, OnConfirmConscript);
                API.Recived.RegistCustomCallback(NetSProtoType.WCS_WAR_FORT, OnRecWarFortInfoHandler);
                mPanel.AddEventListener(UI.ConfirmConscriptPanelEvent.CONFIRMCONSCRIPT_AFTER_SHOW, OnAfterShow);
                return true;
            }
            return false;
        }

        public override bool Stop()
        {
            if (base.Stop() == true)
            {
                // Stop dereferences mPanel, so it relies on Start having shown the panel.
                mPanel.RemoveEventListener(UI.ConfirmConscriptPanelEvent.CONFIRMCONSCRIPT_CLOSE, OnCloseHandler);
                API.Recived.UnRegistCustomCallback(NetSProtoType.WCS_WAR_FORT, OnRecWarFortInfoHandler);
                mPanel.RemoveEventListener(UI.ConfirmConscriptPanelEvent.CONFIRMCONSCRIPT_CONFIRM, OnConfirmConscript);
                mPanel.RemoveEventListener(UI.ConfirmConscriptPanelEvent.CONFIRMCONSCRIPT_AFTER_SHOW, OnAfterShow);
                Helper.GUI.HidePanel<ConfirmConscriptPanel>();
                mPanel = null;
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy() == true)
            {
                Helper.GUI.DestroyPanel<ConfirmConscriptPanel>();

                return true;
            }
            return false;
        }

        private void OnAfterShow(BubbleEventBase bEvent)
        {
            // The query is sent only once the panel has shown, so the reply handled in
            // OnRecWarFortInfoHandler has a panel to fill.
            QueryFortInfo(mPosX, mPosY);
        }

        private void OnConfirmConscript(BubbleEventBase bEvent)
        {
            VarStore sendData = VarStore.CreateVarStore();
            // The conscript request carries the sub-id, then x, then y, on the C2S_WARFORT
            // channel.
            sendData.AddInt((int)C2SWarFortSubMsg.C2S_CONSCRIPT);
            sendData.AddInt(mPosX);
            sendData.AddInt(mPosY);
            Helper.Net.SendCustom(C2SGateMsg.C2S_WARFORT, sendData);
        }

        private void QueryFortInfo(int posX, int posY)
        {
            VarStore sendData = VarStore.CreateVarStore();
            // The info query goes on C2S_MAP_WAR_FORT, a different channel from the conscript
            // request.
            sendData.AddInt((int)C2SWarFortSubMsg.C2SWF_QUERY_GROUP_RECRUIT_INFO);
            sendData.AddInt(posX);
            sendData.AddInt(posY);
            Helper.Net.SendCustom(C2SMapActionMsg.C2S_MAP_WAR_FORT, sendData);
        }

        private void OnRecWarFortInfoHandler(VarStore varStore)
        {
            // Null or empty messages are ignored; the sub-id is read after the two header slots,
            // and other sub-ids are ignored.
            if (varStore == null || varStore.GetCount() == 0)
            {
                return;
            }
            int p = 2;
            S2CWarFortSubMsg nResult = (S2CWarFortSubMsg)varStore.GetInt(p++);
            if (nResult == S2CWarFortSubMsg.S2CWF_QUERY_RECRUIT_INFO)
            {
                // Cost and remaining time are read in this order straight after the sub-id.
                int cost = varStore.GetInt(p++);
                int remainTime = varStore.GetInt(p++);
                mPanel.UpdateUI(cost, remainTime);
            }
        }

        /// <summary>
        /// Unlike the other services, Reset here does not stop and restart the panel.
        /// </summary>
        public override bool Reset()
        {
            if (base.Reset() == true)
            {
                return true;
            }
            return false;
        }

        private void OnCloseHandler(BubbleEventBase bEvent)
        {
            // Closing goes through UIService rather than hiding the panel here.
            API.UIService.Close<ConfirmConscriptPanelService>();
        }
    }
}
