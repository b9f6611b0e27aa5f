/*
 * Runs the alliance log panel: Start shows the panel, listens for its close and send buttons and
 * subscribes to the server's guild-log reply, and Stop removes all three and drops the panel. Each
 * log reply is decoded into a new list of AllianceLog entries that is handed whole to the panel;
 * this service keeps nothing between replies.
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
    public class AllianceLogPanelService : BaseService{
        private AllianceLogPanel mPanel;

        public AllianceLogPanelService() {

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
            mPanel = Helper.GUI.ShowPanel<AllianceLogPanel>(varStore);
            mPanel.AddEventListener((int)AllianceLogPanel.Events.Event_SendCustomMsgAlliance, OnSendCustomMsgAlliance);
            API.Event.Add(EventDefine.SC_GUILD_RESPONSE_GUILD_LOG, OnResponseAllianceLogs);
            mPanel.AddEventListener((int)AllianceLogPanel.Events.Event_ClosePanel, OnCloseHandler);
            return true;
        }

        public override bool Stop() {
            if (!base.Stop()) {
                return false;
            }
            API.Event.Remove(EventDefine.SC_GUILD_RESPONSE_GUILD_LOG, OnResponseAllianceLogs);
            mPanel.RemoveEventListener((int)AllianceLogPanel.Events.Event_SendCustomMsgAlliance, OnSendCustomMsgAlliance);
            mPanel.RemoveEventListener((int)AllianceLogPanel.Events.Event_ClosePanel, OnCloseHandler);
            Helper.GUI.HidePanel<AllianceLogPanel>();
            // Cleared so that a log reply arriving after Stop is ignored by the null check in
            // OnResponseAllianceLogs.
            mPanel = null;
            return true;
        }

        public override bool Destroy() {
            if (!base.Destroy()) {
                return false;
            }
            Helper.GUI.DestroyPanel<AllianceLogPanel>();
            return true;
        }

        public override bool Reset() {
            if (!base.Reset()) {
                return false;
            }
            return true;
        }

        private void OnSendCustomMsgAlliance(BubbleEventBase bEvent) {
            UIEvent uiEvent = bEvent as UIEvent;
            if (null != uiEvent) {
                Helper.Net.SendCustom(UITypeDefine.kAllianceUI, uiEvent.data);
            }
        }

        private void OnCloseHandler(BubbleEventBase bEvent) {
            API.UIService.Close<AllianceLogPanelService>();
        }

        private void OnResponseAllianceLogs(ObjectEvent oEvent) {
            if (null == oEvent) {
                return;
            }
            VarStore varStore = oEvent.data;
            if (null == varStore || mPanel == null) {
                return;
            }
            // Slot 3 holds the entry count; each entry then takes four slots, so entry k starts at
            // slot 4 + 4k: 64-bit time, type, text, event type.
            int index = 3;
            int count = varStore.GetInt(index++); //日志总条数
            // Capacity is set to the count; with a count of 0 the panel receives an empty list.
            List<AllianceLog> logList = new List<AllianceLog>(count);
            for (int i = 0; i < count; i++) {
                AllianceLog log = new AllianceLog();
                log.timeTick = varStore.GetInt64(index++); //时间 戳
                log.type = varStore.GetInt(index++); //日志类型
                log.content = varStore.GetWideStr(index++); //日志内容
                // The fourth slot is cast straight to AliLogEventType.
                log.AliLogEventType = (AliLogEventType)varStore.GetInt(index++);
                logList.Add(log);
            }
            mPanel.OnResponseAllianceLogs(logList);
        }
    }
}
