/*
 * Drives the alliance position-assignment panel. Start shows the AllianceAssign panel, subscribes
 * to the server's assign-position info event and to the panel's send and close events, and fetches
 * the position config serializer; Stop removes those same subscriptions and hides the panel. Panel
 * send requests are forwarded unchanged to the server as guild custom messages. The server's reply
 * is parsed into PostionCombineInfo records before the list is handed to the panel, and for type-0
 * positions with a config entry the name is replaced by localized text. Destroy drops the panel
 * itself.
 */
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.UI;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using System.Collections;
using Civilization.Lanuch.Serializer;
using UnityEngine;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.Event;
using Civilization.Launch;

namespace Civilization.GameLogic.Service
{
    public class AllianceAssignService : BaseService
    {
        private AllianceAssign mPanel = null;
        private PositionConfSerializer mPositionConfSerial;

        public AllianceAssignService() : base() { }

        public override bool Create()
        {
            if( base.Create() ) {
                return true;
            }
            return false;
        }

        public override bool Start(VarStore varStore = null)
        {
            if( base.Start(varStore) ) {
                // The returned panel is kept in mPanel so Stop can detach the same listeners, and
                // the reply handler writes its results to it.
                mPanel = Helper.GUI.ShowPanel<AllianceAssign>(varStore);

                API.Event.Add(EventDefine.SC_GUILD_RESPONSE_ASSIGN_POS_INFO, this.OnPositionCombineInfos);
                mPanel.AddEventListener(AllianceAssign.SEND_CSMSG_ALLIANCE, OnSendCustomMsgAlliance);
                mPanel.AddEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
                // Stop clears this reference, so it is fetched again on every Start;
                // OnPositionCombineInfos needs it to look up type-0 positions.
                mPositionConfSerial = API.Serial.GetSerializer<PositionConfSerializer>();
                return true;
            }
            return false;
        }

        public override bool Stop()
        {
            if( base.Stop() ) {
                // Each removal mirrors a subscription from Start with the same handler, so a later
                // Start does not stack duplicate listeners.
                API.Event.Remove(EventDefine.SC_GUILD_RESPONSE_ASSIGN_POS_INFO, this.OnPositionCombineInfos);
                mPanel.RemoveEventListener(AllianceAssign.SEND_CSMSG_ALLIANCE, OnSendCustomMsgAlliance);
                mPanel.RemoveEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
                Helper.GUI.HidePanel<AllianceAssign>();
                mPanel = null;
                if(mPositionConfSerial != null) {
                    mPositionConfSerial = null;
                }
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if( base.Destroy() ) {
                Helper.GUI.DestroyPanel<AllianceAssign>();
                return true;
            }
            return false;
        }

        public override bool Reset()
        {
            if( base.Reset() ) {
                return true;
            }
            return false;
        }

        private void OnSendCustomMsgAlliance(BubbleEventBase bEvent)
        {
            UIEvent uIEvent = bEvent as UIEvent;
            if(uIEvent != null) {
                // The event payload is passed through as is; the message content comes entirely
                // from the panel.
                Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_GUILD, uIEvent.data);
            }
        }

        private void OnCloseHandler( BubbleEventBase bEvent )
        {
            API.UIService.Close<AllianceAssignService>();
        }

        /// <summary>
        /// Plain holder for one parsed record; instances are collected in an ArrayList and handed
        /// to the panel.
        /// </summary>
        public class PostionCombineInfo {
            public int PositionID;
            public int PositionType;
            public string PositionName;
            public string PlayerName;
        }

        private void OnPositionCombineInfos(ObjectEvent oEvent)
        {
            // A reply can arrive after Stop has cleared mPanel, and it is dropped in that case.
            if(oEvent == null || null == mPanel) {
                return;
            }
            VarStore data = oEvent.data;
            if(data == null) {
                return;
            }
            // Reading starts at position 3 with the record count, and each record then takes four
            // consecutive values; for a count of 2 the records occupy positions 4 to 7 and 8 to
            // 11.
            int index = 3;
            int size = data.GetInt(index++);
            ArrayList infos = new ArrayList(size);
            for(int i = 0;i < size;i++) {
                PostionCombineInfo info = new PostionCombineInfo();
                info.PositionID = data.GetInt(index++);
                info.PositionType = data.GetInt(index++);
                info.PositionName = data.GetWideStr(index++);
                info.PlayerName = data.GetWideStr(index++);
                // For type-0 positions the display name comes from the config entry's Desc, passed
                // through the UI string lookup; if no entry matches the ID, the name sent by the
                // server is kept.
                if(info.PositionType == 0) {
                    PositionConfInfo posInfo = mPositionConfSerial.GetPositionConfInfoByID(info.PositionID);
                    if(posInfo != null) {
                        info.PositionName = API.Text.GetUIString(posInfo.Desc);
                    }
                }
                infos.Add(info);
            }

            mPanel.OnPositionCombineInfos(infos);
        }
    }
}
