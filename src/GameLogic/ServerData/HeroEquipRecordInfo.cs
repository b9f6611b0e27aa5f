/*
 * Keeps a hero's equipment list from the VIEWPORT_HERO view, with each row parsed into index, type
 * and a resource ID string. After RegistCallBack, each change to this record is packed into a
 * VarStore and handed directly to HeroCardInfoPanelService.EquipDataChange. That happens only
 * while the service is running; otherwise the change is dropped. DelayQueryData calls QueryData
 * after a 1f timer whose name carries the item index.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Net;
using Civilization.Core.Timer;
using Civilization.Core.Var;
using Civilization.GameLogic.Service;

namespace Civilization.GameLogic.ServerData {
    /// <summary>
    ///  英雄装备数据
    /// </summary>
    public class HeroEquipRecordInfo {


        //装备索引
        public int EquipIndex {
            get;
            private set;
        }

        //装备类型
        public int EquipType {
            get;
            private set;
        }

        //装备资源ID
        public string EquipID {
            get;
            private set;
        }

        public HeroEquipRecordInfo()
        {
        }
        /// <summary>
        /// Column 0 is EquipIndex and column 1 is EquipType, both ints. Column 2 is read as a
        /// string for EquipID.
        /// </summary>
        public void SetDate(VarStore varStore) {
            int pos = 0;
            EquipIndex = varStore.GetInt(pos++);
            EquipType = varStore.GetInt(pos++);
            EquipID = varStore.GetString(pos++);
        }

    }

    /// <summary>
    ///  英雄装备列表
    /// </summary>
    public class HeroEquipRecord : ViewObjRecord<HeroEquipRecordInfo> {
        public HeroEquipRecord(int serial) : base(Civilization.GameLogic.Define.DataViewNameDefine.VIEWPORT_HERO, serial, Civilization.GameLogic.Define.ItemRecordNameDef.HeroEquipRec) {
        }

        protected override void ReadItemData(int row, HeroEquipRecordInfo item, VarStore varStore) {
            item.SetDate(varStore);
        }

        public void RegistCallBack() {
            RegistCallback(OnRecordChange);
        }

        public void UnregistCallBack() {
            UnRegistCallback(OnRecordChange);
        }

        private void OnRecordChange(RecordMode mode, ViewObjRecord<HeroEquipRecordInfo> record, HeroEquipRecordInfo item, int row) {
            if (record == null || record.mstrItemIndex != mstrItemIndex) {
                return;
            }
            // The payload order is mode, item index, item, then this record, and EquipDataChange
            // must read it in that order.
            VarStore var = VarStore.CreateVarStore();
            var.AddInt((int)mode);
            var.AddInt(mstrItemIndex);
            var.AddObject(item);
            var.AddObject(this);

            // Checking StateRunning first means the panel service is neither fetched nor told
            // while it is not running. The change is not queued for later.
            if (API.UIService.StateRunning<HeroCardInfoPanelService>()) {
                HeroCardInfoPanelService _HeroCardInfoPanelService = API.UIService.Get<HeroCardInfoPanelService>();
                _HeroCardInfoPanelService.EquipDataChange(var);
            }
        }

        public void DelayQueryData() {
            Helper.Timer.CreateNormalTimer(API.StringHelper.StringBuilder("DelayHeroEquipData", mstrItemIndex), 1f, OnDelayQueryData);
        }
        private void OnDelayQueryData(VarStore var) {
            QueryData();
        }
    }

}
