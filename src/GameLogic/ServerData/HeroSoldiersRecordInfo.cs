/*
 * Keeps a hero's troop type list from the VIEWPORT_HERO view as HeroSoldiersRecordInfo rows. For
 * each row, SetDate reads four ints in the order type, realType, levelType, soldierLevel.
 * RegistCallBack attaches a handler that only filters and returns. DelayQueryData re-queries the
 * record after a 1f timer.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Net;
using Civilization.Core.Timer;
using Civilization.Core.Var;

namespace Civilization.GameLogic.ServerData {
    /// <summary>
    ///  英雄兵种数据
    /// </summary>
    public class HeroSoldiersRecordInfo {

        /// <summary>
        /// Condition is 0, so a newly created HeroSoldiersRecordInfo is in that state until state
        /// is assigned.
        /// </summary>
        public enum State {
            Condition = 0,//达成条件
            Lock = 1, //未开启
            UnLock = 2, //已经开启
        }
        //兵种类型
        public int type;

        //兵种真实类型
        public int realType;

        //状态
        public State state;

        //等级类型
        public int levelType;

        //兵种等级
        public int soldierLevel;

        public HeroSoldiersRecordInfo()
        {
        }

        /// <summary>
        /// Columns 0 to 3 are all ints. Note that the read order puts levelType before
        /// soldierLevel, which differs from the order in which the fields are declared.
        /// </summary>
        public void SetDate(VarStore varStore) {
            int pos = 0;
            type = varStore.GetInt(pos++);
            realType = varStore.GetInt(pos++);
            levelType = varStore.GetInt(pos++);
            soldierLevel = varStore.GetInt(pos++);
        }

    }

    /// <summary>
    ///  英雄兵种列表
    /// </summary>
    public class HeroSoldiersRecord : ViewObjRecord<HeroSoldiersRecordInfo> {
        public HeroSoldiersRecord(int serial) : base(Civilization.GameLogic.Define.DataViewNameDefine.VIEWPORT_HERO, serial, Civilization.GameLogic.Define.ItemRecordNameDef.HeroSoldierTypeRec) {
        }

        protected override void ReadItemData(int row, HeroSoldiersRecordInfo item, VarStore varStore) {
            item.SetDate(varStore);
        }

        public void RegistCallBack() {
            RegistCallback(OnSkillRecordChange);
        }

        public void UnregistCallBack() {
            UnRegistCallback(OnSkillRecordChange);
        }

        /// <summary>
        /// Returns after the null and item-index check without acting on the change.
        /// </summary>
        private void OnSkillRecordChange(RecordMode mode, ViewObjRecord<HeroSoldiersRecordInfo> record, HeroSoldiersRecordInfo item, int row) {
            if (record == null || record.mstrItemIndex != mstrItemIndex) {
                return;
            }
        }

        public void DelayQueryData() {
            Helper.Timer.CreateNormalTimer(API.StringHelper.StringBuilder("DelayQueryHeroTalentTreeData", mstrItemIndex), 1f, OnDelayQueryData);
        }
        private void OnDelayQueryData(VarStore var) {
            QueryData();
        }
    }

}
