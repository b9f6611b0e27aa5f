/*
 * Runs the alliance manager panel: Start shows it and wires its close, send and assign-position
 * buttons plus four server replies, and Stop removes them all before hiding the panel. The send
 * button forwards its data on the alliance UI channel, and assign-position opens
 * AllianceAssignService with the clicked data. The server replies for quitting, dismissing, moving
 * a member to a group and handing over leadership are only checked for success: a result of 1 in
 * slot 3 closes this service, and any other result leaves the panel open.
 */
using Civilization.Core.Timer;
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Launch.Event;
using Civilization.Core.Interface;
using Civilization.GameLogic.Event;
using Civilization.Core.Var;
using Civilization.Launch.Delegate;
using Civilization.GameLogic.UI;
using System.Collections.Generic;
using UnityEngine.UI;
using Civilization.GameLogic.Delegate;
using LitJson;
using UnityEngine;

namespace Civilization.GameLogic.Service {
    public class AllianceManagerService : BaseService{
        /// <summary>
        /// Non-null only while started; the reply handlers return early when it is null.
        /// </summary>
        private AllianceManager mPanel;

        public AllianceManagerService() {

        }

        public override bool Create() {
            if (!base.Create()) {
                return false;
            } 
            return true;
        }

        public override bool Start(VarStore varStore = null) {
            if (!base.Start(varStore)) {
                return false;
            }
            mPanel = Helper.GUI.ShowPanel<AllianceManager>(varStore);
            mPanel.AddEventListener((int)AllianceManager.Events.Event_ClosePanel, OnCloseHandler);
            mPanel.AddEventListener((int)AllianceManager.Events.Event_SendCustomMsgAlliance, OnSendCustomMsgAlliance);
            mPanel.AddEventListener((int)AllianceManager.Events.Event_OpenAssignPos, OnOpenAssignPos);
            API.Event.Add(EventDefine.SC_GUILD_QUIT_RESULT, OnLeaveAllianceResult);
            API.Event.Add(EventDefine.SC_GUILD_DISMISS_RESULT, OnLeaveAllianceResult);
            // AllianceGroupService also handles this reply and closes this service on success.
            API.Event.Add(EventDefine.SC_GUILD_BE_MOVE_TO_GROUP_RESULT, OnOperateResult);
            API.Event.Add(EventDefine.SC_GUILD_DEMISE_HEADER, OnOperateResult);  // 禅让
           

            return true;
        }

        public override bool Stop() {
            if (!base.Stop()) {
                return false;
            }
            API.Event.Remove(EventDefine.SC_GUILD_QUIT_RESULT, OnLeaveAllianceResult);
            API.Event.Remove(EventDefine.SC_GUILD_DISMISS_RESULT, OnLeaveAllianceResult);
            API.Event.Remove(EventDefine.SC_GUILD_BE_MOVE_TO_GROUP_RESULT, OnOperateResult);
            API.Event.Remove(EventDefine.SC_GUILD_DEMISE_HEADER, OnOperateResult);

            mPanel.RemoveEventListener((int)AllianceManager.Events.Event_SendCustomMsgAlliance, OnSendCustomMsgAlliance);
            mPanel.RemoveEventListener((int)AllianceManager.Events.Event_OpenAssignPos, OnOpenAssignPos);
            mPanel.RemoveEventListener((int)AllianceManager.Events.Event_ClosePanel, OnCloseHandler);
            Helper.GUI.HidePanel<AllianceManager>();
            // Cleared after the listeners are removed so that late replies are ignored.
            mPanel = null;
            return true;
        }

        public override bool Destroy() {
            if (!base.Destroy()) {
                return false;
            }
            Helper.GUI.DestroyPanel<AllianceManager>();
            return true;
        }

        public override bool Reset() {
            if (!base.Reset()) {
                return false;
            }
            return true;
        }

        private void OnCloseHandler(BubbleEventBase bEvent) {
            API.UIService.Close<AllianceManagerService>();
        }

        private void OnOpenAssignPos(BubbleEventBase bEvent) {
            UIEvent uiEvent = bEvent as UIEvent;
            if (null != uiEvent && null != uiEvent.data) {
                // The event data becomes the assign service's start data unchanged.
                API.UIService.Open<AllianceAssignService>(uiEvent.data);
            }
        }

        private void OnSendCustomMsgAlliance(BubbleEventBase bEvent) {
            UIEvent uiEvent = bEvent as UIEvent;
            if (null != uiEvent) {
                // The data is forwarded even when null.
                Helper.Net.SendCustom(UITypeDefine.kAllianceUI, uiEvent.data);
            }
        }

        /// <summary>
        /// Handles the move-to-group and leadership-handover replies; only the result in slot 3 is
        /// read.
        /// </summary>
        private void OnOperateResult(ObjectEvent oEvent) {
            if (null == oEvent) {
                return;
            }
            VarStore varStore = oEvent.data;
            if (null == varStore || mPanel == null) {
                return;
            }
            int index = 3;
            int result = varStore.GetInt(index++);
            if (result == 1) {
                API.UIService.Close<AllianceManagerService>();
            }
        }

        /// <summary>
        /// Handles the quit and dismiss replies with the same check as OnOperateResult, closing
        /// this service when slot 3 holds 1.
        /// </summary>
        private void OnLeaveAllianceResult(ObjectEvent oEvent) {
            if (null == oEvent) {
                return;
            }
            VarStore varStore = oEvent.data;
            if (null == varStore || mPanel == null) {
                return;
            }
            int index = 3;
            int bReslut = varStore.GetInt(index++);
            if (bReslut == 1) {
                API.UIService.Close<AllianceManagerService>();
            }
        }
    }
}
