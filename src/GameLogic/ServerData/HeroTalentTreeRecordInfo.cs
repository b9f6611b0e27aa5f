/*
 * Keeps the hero talent tree list from the VIEWPORT_HERO view, one HeroTalentTreeRecordInfo per
 * row. Each row supplies tree ID, node ID and node level as ints, followed by the string strnode,
 * all read by position in SetDate. RegistCallBack attaches a handler that stops after its null and
 * item-index filter. DelayQueryData calls QueryData from a 1f timer.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Net;
using Civilization.Core.Timer;
using Civilization.Core.Var;

namespace Civilization.GameLogic.ServerData {
    /// <summary>
    ///  天赋树数据
    /// </summary>
    public class HeroTalentTreeRecordInfo {

        //天赋树ID
        public int treeID {
            get;
            private set;
        }

        //节点ID
        public int nodeID {
            get;
            private set;
        }

        //节点等级
        public int nodeLv {
            get;
            private set;
        }

        //整个节点数据集
        public string strnode {
            get;
            private set;
        }

        public HeroTalentTreeRecordInfo()
        {
        }
        /// <summary>
        /// Columns 0 to 2 are ints and column 3 is a string. Reading them out of order would put
        /// values into the wrong ID fields.
        /// </summary>
        public void SetDate(VarStore varStore) {
            int pos = 0;
            treeID = varStore.GetInt(pos++);
            nodeID = varStore.GetInt(pos++);
            nodeLv = varStore.GetInt(pos++);
            strnode = varStore.GetString(pos++);
        }

    }

    /// <summary>
    ///  天赋树列表
    /// </summary>
    public class HeroTalentTreeRecord : ViewObjRecord<HeroTalentTreeRecordInfo> {
        public HeroTalentTreeRecord(int serial) : base(Civilization.GameLogic.Define.DataViewNameDefine.VIEWPORT_HERO, serial, Civilization.GameLogic.Define.ItemRecordNameDef.TalentTreeRec) {
        }

        protected override void ReadItemData(int row, HeroTalentTreeRecordInfo item, VarStore varStore) {
            item.SetDate(varStore);
        }

        public void RegistCallBack() {
            RegistCallback(OnSkillRecordChange);
        }

        public void UnregistCallBack() {
            UnRegistCallback(OnSkillRecordChange);
        }

        /// <summary>
        /// Returns after the filter; the change is not forwarded anywhere.
        /// </summary>
        private void OnSkillRecordChange(RecordMode mode, ViewObjRecord<HeroTalentTreeRecordInfo> record, HeroTalentTreeRecordInfo item, int row) {
            if (record == null || record.mstrItemIndex != mstrItemIndex) {
                return;
            }
        }

        public void DelayQueryData() {
            // The timer name is the fixed prefix followed by mstrItemIndex.
            Helper.Timer.CreateNormalTimer(API.StringHelper.StringBuilder("DelayQueryHeroTalentTreeData", mstrItemIndex), 1f, OnDelayQueryData);
        }
        private void OnDelayQueryData(VarStore var) {
            QueryData();
        }
    }

}
