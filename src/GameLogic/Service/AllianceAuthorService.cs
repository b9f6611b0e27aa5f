/*
 * Drives the alliance authority panel. Start shows the AllianceAuthor panel, hooks its close and
 * send events, and subscribes to five guild server events covering position lists, position
 * rights, privilege changes, and position creation and deletion; Stop removes them all and hides
 * the panel. Panel send requests are forwarded to the server as guild custom messages. Each server
 * reply is unpacked from its VarStore and passed to a matching panel method, so the panel holds
 * all displayed state. Destroy drops the panel.
 */
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.GameLogic.UI;
using Civilization.Launch.Event;
using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.Launch;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.Event;

namespace Civilization.GameLogic.Service
{
    public class AllianceAuthorService : BaseService
    {
        private AllianceAuthor mPanel = null;

        public AllianceAuthorService() : base() { }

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
                // The panel listeners and all five server handlers are attached only after the
                // panel exists, because the reply handlers pass their results to mPanel.
                mPanel = Helper.GUI.ShowPanel<AllianceAuthor>(varStore);
                mPanel.AddEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
                mPanel.AddEventListener(AllianceAuthor.ON_SEND_CUSMSG, OnSendCustomMsgAlliance);

                API.Event.Add(EventDefine.SC_GUILD_RESPONSE_POS_INFO, this.OnResponsePosInfo);
                API.Event.Add(EventDefine.SC_GUILD_RESPONSE_POS_RIGHT, this.OnResponsePosRight);
                API.Event.Add(EventDefine.SC_GUILD_MODIFY_PRIV, this.OnModifyPriv);
                API.Event.Add(EventDefine.SC_GUILD_CREATE_POS, this.OnCreatePos);
                API.Event.Add(EventDefine.SC_GUILD_DELETE_POS, this.OnDeletePos);
                return true;
            }
            return false;
        }

        public override bool Stop()
        {
            if( base.Stop() ) {
                // Removes exactly the handlers added in Start. The order differs, but each event
                // must be paired with the same handler for the subscription to be taken off.
                API.Event.Remove(EventDefine.SC_GUILD_DELETE_POS, this.OnDeletePos);
                API.Event.Remove(EventDefine.SC_GUILD_RESPONSE_POS_INFO, this.OnResponsePosInfo);
                API.Event.Remove(EventDefine.SC_GUILD_RESPONSE_POS_RIGHT, this.OnResponsePosRight);
                API.Event.Remove(EventDefine.SC_GUILD_MODIFY_PRIV, this.OnModifyPriv);
                API.Event.Remove(EventDefine.SC_GUILD_CREATE_POS, this.OnCreatePos);

                mPanel.RemoveEventListener(AllianceAuthor.ON_SEND_CUSMSG, OnSendCustomMsgAlliance);
                mPanel.RemoveEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
                Helper.GUI.HidePanel<AllianceAuthor>();
                mPanel = null;
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if( base.Destroy() ) {
                Helper.GUI.DestroyPanel<AllianceAuthor>();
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

        private void OnCloseHandler( BubbleEventBase bEvent )
        {
            API.UIService.Close<AllianceAuthorService>();
        }

        private void OnSendCustomMsgAlliance(BubbleEventBase bEvent)
        {
            UIEvent uIEvent = bEvent as UIEvent;
            if(uIEvent != null) {
                // The payload is passed through unchanged; the message content is built by the
                // panel.
                Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_GUILD, uIEvent.data);
            }
        }

        private void OnResponsePosInfo(ObjectEvent oEvent)
        {
            VarStore data = oEvent.data;
            if(data == null) {
                return;
            }
            // Reply layout from position 3: a count, then for each entry an id (int), a name (wide
            // string), a type (int) and a param (wide string). A count of 3 reads positions 4
            // through 15.
            int index = 3;
            int size = data.GetInt(index++);
            // The array is sized from the count, so a count of 0 hands an empty array to the
            // panel.
            AllianceAuthor.PositionCellInfo[] infos = new AllianceAuthor.PositionCellInfo[size];
            for(int i = 0;i < size;i++) {
                int id = data.GetInt(index++);
                string name = data.GetWideStr(index++);
                int type = data.GetInt(index++);
                string param = data.GetWideStr(index++);
                infos[i] = new AllianceAuthor.PositionCellInfo(id, name, type, param);
            }
            mPanel.InsertPositionItems(infos);
        }

        private void OnResponsePosRight(ObjectEvent oEvent)
        {
            VarStore data = oEvent.data;
            if(data == null) {
                return;
            }
            // Layout from position 3: the position ID, a 64-bit count, then that many rights sent
            // as strings and parsed to ints by the helper. For a count of 2 the rights are read
            // from positions 5 and 6.
            int pos = 3;
            int position = data.GetInt(pos++);
            long size = data.GetInt64(pos++);

            List<int> rights = new List<int>();
            for(int i = 0;i < size; i++) {
                rights.Add(API.StringHelper.IntParse(data.GetString(pos++)));
            }
            this.mPanel.OnResponsePrivRight(position, rights);
        }

        private void OnModifyPriv(ObjectEvent oEvent)
        {
            VarStore data = oEvent.data;
            if (data == null) {
                return;
            }
            int index = 3;
            // The reply contents are not read; the panel is only notified that a privilege change
            // arrived.
            mPanel.OnModifyPriv();
        }

        private void OnCreatePos(ObjectEvent oEvent)
        {
            VarStore data = oEvent.data;
            if(data == null) {
                return;
            }
            int index = 3;
            // A flag of 0 applies nothing. A flag of 1 is followed by the slot index and the new
            // position's name. Any other value is ignored.
            int iSuccess = data.GetInt(index++);
            if(iSuccess == 0) {
                return;
            } else if(iSuccess == 1) {
                int isite = data.GetInt(index++);
                string szPosition = data.GetWideStr(index++);

                mPanel.OnCreatePos(isite, szPosition);
            }
        }

        private void OnDeletePos(ObjectEvent oEvent)
        {
            VarStore data = oEvent.data;
            if(data == null) {
                return;
            }
            int index = 3;
            // Same flag rule as creation: only a 1 is followed by the slot index of the deleted
            // position, which is passed to the panel.
            int iSuccess = data.GetInt(index++);
            if(iSuccess == 0) {
                return;
            } else if(iSuccess == 1) {
                int isite = data.GetInt(index++);
                mPanel.OnDeletePos(isite);
            }
        }
    }
}
