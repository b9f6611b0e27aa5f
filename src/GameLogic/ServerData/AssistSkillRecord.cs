/*
 * Holds a skill list from the VIEWPORT_HERO view as AssistSkillRecordInfo items. ReadItemData
 * fills each item from a row whose column 0 is skillId and column 1 is level. RegistCallBack and
 * UnregistCallBack add and remove a change handler, which returns after its filter without acting
 * on the change. DelayQueryData re-queries the base record once a 1f timer named from the item
 * index fires.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Net;
using Civilization.Core.Timer;
using Civilization.Core.Var;

namespace Civilization.GameLogic.ServerData
{
    /// <summary>
    ///  技能数据
    /// </summary>
    public class AssistSkillRecordInfo
    {
        //技能id
        public int skillId
        {
            get;
            private set;
        }

        //技能等级
        public int level
        {
            get;
            private set;
        }

        public AssistSkillRecordInfo()
        {
        }
        /// <summary>
        /// Columns are read by position, 0 for skillId and 1 for level, so the row layout must keep
        /// that order.
        /// </summary>
        public void SetDate(VarStore varStore)
        {
            int pos = 0;
            skillId = varStore.GetInt(pos++);
            level = varStore.GetInt(pos++);
        }

    }

    /// <summary>
    ///  技能列表
    /// </summary>
    public class AssistSkillRecord : ViewObjRecord<AssistSkillRecordInfo>
    {
        public AssistSkillRecord(int serial) : base(Civilization.GameLogic.Define.DataViewNameDefine.VIEWPORT_HERO, serial, Civilization.GameLogic.Define.ItemRecordNameDef.AssistSkillRec)
        {
        }

        protected override void ReadItemData(int row, AssistSkillRecordInfo item, VarStore varStore)
        {
            item.SetDate(varStore);
        }

        public void RegistCallBack()
        {
            RegistCallback(OnSkillRecordChange);
        }

        public void UnregistCallBack()
        {
            UnRegistCallback(OnSkillRecordChange);
        }

        /// <summary>
        /// Only the null and item-index check runs here, and the handler sends nothing.
        /// </summary>
        private void OnSkillRecordChange(RecordMode mode, ViewObjRecord<AssistSkillRecordInfo> record, AssistSkillRecordInfo item, int row)
        {
            if (record == null || record.mstrItemIndex != mstrItemIndex)
            {
                return;
            }
        }

        public void DelayQueryData()
        {
            // The timer name joins a fixed prefix with mstrItemIndex, so records with different
            // item indexes get different names.
            Helper.Timer.CreateNormalTimer(API.StringHelper.StringBuilder("DelayQueryAssistSkillData", mstrItemIndex), 1f, OnDelayQueryData);
        }
        private void OnDelayQueryData(VarStore var)
        {
            QueryData();
        }
    }

}
