/*
 * Parses rows of the VIEWPORT_HERO view's event record into AssistEventRecordInfo items and
 * forwards changes to that record as a game event. The base ViewObjRecord calls ReadItemData for
 * each row, and SetDate fills eventID from column 0 and keeps the row index. After RegistCallBack,
 * each change to the same record is packed into a VarStore and sent as Reserved_Message_Define_1.
 * UnregistCallBack removes that handler. DelayQueryData asks the base record to query again when a
 * 1f timer fires.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Net;
using Civilization.Core.Timer;
using Civilization.Core.Var;
using Civilization.Launch.Event;
using UnityEngine;
namespace Civilization.GameLogic.ServerData {
    /// <summary>
    ///  事件数据
    /// </summary>
    public class AssistEventRecordInfo {


        public AssistEventRecordInfo()
        {
        }


        //唯一事件Id
        public int eventID {
            get;
            private set;
        }

        public int row {
            get;
            private set;
        }

        /// <summary>
        /// Reads the event ID from column 0 and stores the row index the caller passes in, so each
        /// item keeps its row number.
        /// </summary>
        public void SetDate(VarStore varStore, int r)
        {
            int pos = 0;
            eventID = varStore.GetInt(pos++);
            row = r;
        }

    }

    /// <summary>
    ///  事件类
    /// </summary>
    public class AssistEventRecord : ViewObjRecord<AssistEventRecordInfo> {

        /// <summary>
        /// Without arguments the serial is 1; the other constructor takes the serial from the
        /// caller.
        /// </summary>
        public AssistEventRecord():base(Civilization.GameLogic.Define.DataViewNameDefine.VIEWPORT_HERO, 1, Civilization.GameLogic.Define.ItemRecordNameDef.AssistEventRec)
        {
        
        }

        public AssistEventRecord(int serial) : base(Civilization.GameLogic.Define.DataViewNameDefine.VIEWPORT_HERO, serial, Civilization.GameLogic.Define.ItemRecordNameDef.AssistEventRec) {

        }

        protected override void ReadItemData(int row, AssistEventRecordInfo item, VarStore varStore) {
            item.SetDate(varStore, row);
        }

        public void RegistCallBack() {
            RegistCallback(OnRecordChange);
        }

        public void UnregistCallBack() {
            UnRegistCallback(OnRecordChange);
        }

        private void OnRecordChange(RecordMode mode, ViewObjRecord<AssistEventRecordInfo> record, AssistEventRecordInfo item, int row) {
            // Changes from a record with a different item index are ignored, so each handler only
            // reports on its own record.
            if (record == null||record.mstrItemIndex!= mstrItemIndex) {
                return;
            }
            // The payload order is item index, mode, record, item, row. Receivers of
            // Reserved_Message_Define_1 must read it in that order.
            var var = VarStore.CreateVarStore();
            var.AddInt(record.mstrItemIndex);

            var.AddInt((int)mode);
            var.AddObject(record);
            var.AddObject(item);
            var.AddInt(row);
            API.Event.Send(EventDefine.Reserved_Message_Define_1, var);
        }

        public void DelayQueryData()
        {
            Helper.Timer.CreateNormalTimer(API.StringHelper.StringBuilder("DelayQueryAssistEventRecordData", mstrItemIndex), 1f, OnDelayQueryData);
        }
        private void OnDelayQueryData(VarStore var)
        {
            QueryData();
        }

    }
}
