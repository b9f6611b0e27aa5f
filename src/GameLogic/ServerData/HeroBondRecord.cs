/*
 * Keeps the hero bond list from the VIEWPORT_HERO view, one HeroBondRecordInfo per row, with the
 * bond ID in column 0 and its level in column 1. After RegistCallBack, each change to this record
 * is packed with its mode, item index, item and the record itself, then sent as
 * Reserved_Message_Define_16. DelayQueryData calls QueryData from a 1f timer. GetDataByBondID
 * scans the loaded rows for one bond.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Net;
using Civilization.Core.Timer;
using Civilization.Core.Var;

namespace Civilization.GameLogic.ServerData {
    /// <summary>
    ///  神将缘分数据
    /// </summary>
    public class HeroBondRecordInfo {

        //基础ID
        public int BondID {
            get;
            private set;
        }

        //缘分等级
        public int BondLv {
            get;
            private set;
        }

        public HeroBondRecordInfo()
        {
        }
        /// <summary>
        /// Columns are read by position: 0 is BondID and 1 is BondLv.
        /// </summary>
        public void SetDate(VarStore varStore) {
            int pos = 0;
            BondID = varStore.GetInt(pos++);
            BondLv = varStore.GetInt(pos++);
        }

    }

    /// <summary>
    /// 神将缘分缘分列表
    /// </summary>
    public class HeroBondRecord : ViewObjRecord<HeroBondRecordInfo> {
        public HeroBondRecord(int serial) : base(Civilization.GameLogic.Define.DataViewNameDefine.VIEWPORT_HERO, serial, Civilization.GameLogic.Define.ItemRecordNameDef.HeroBondRec) {
        }

        protected override void ReadItemData(int row, HeroBondRecordInfo item, VarStore varStore) {
            item.SetDate(varStore);
        }

        public void RegistCallBack() {
            RegistCallback(OnRecordChange);
        }

        public void UnregistCallBack() {
            UnRegistCallback(OnRecordChange);
        }

        private void OnRecordChange(RecordMode mode, ViewObjRecord<HeroBondRecordInfo> record, HeroBondRecordInfo item, int row) {
            if (record == null || record.mstrItemIndex != mstrItemIndex) {
                return;
            }
            // The order here is mode, then item index, then item, then this record, which differs
            // from the event record's payload. Handlers of Reserved_Message_Define_16 read the
            // fields in this order.
            VarStore var = VarStore.CreateVarStore();
            var.AddInt((int)mode);
            var.AddInt(mstrItemIndex);
            var.AddObject(item);
            var.AddObject(this);
            API.Event.Send(Launch.Event.EventDefine.Reserved_Message_Define_16, var);

        }
        public void DelayQueryData() {
            Helper.Timer.CreateNormalTimer(API.StringHelper.StringBuilder("DelayHeroBondData", mstrItemIndex), 1f, OnDelayQueryData);
        }
        private void OnDelayQueryData(VarStore var) {
            QueryData();
        }

        /// <summary>
        ///  根据缘分内ID 取得数据
        /// </summary>
        public HeroBondRecordInfo GetDataByBondID(int bondID) {
            // A linear scan that returns the first row with a matching BondID and skips null rows.
            // It returns null when Data is null or empty or when no row matches.
            if (Data != null) {
                for (int i = 0; i < Data.Count; i++) {
                    if (Data[i] != null && Data[i].BondID == bondID) {
                        return Data[i];
                    }
                }
            }
            return null;
        }

    }

}
