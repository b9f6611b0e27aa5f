/*
 * Keeps a talent list from the VIEWPORT_HERO view, one HeroFreeTalentTreeRecordInfo per row
 * holding a node ID and a talent book ID string. ReadItemData fills each item from its row. The
 * handler registered by RegistCallBack only filters out null or foreign records and then returns,
 * so changes have no effect here. DelayQueryData calls QueryData after a 1f timer whose name
 * includes the item index.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Net;
using Civilization.Core.Timer;
using Civilization.Core.Var;

namespace Civilization.GameLogic.ServerData
{
    /// <summary>
    ///  天赋树数据
    /// </summary>
    public class HeroFreeTalentTreeRecordInfo
    {

        //节点ID
        public int nodeID
        {
            get;
            private set;
        }

        //天赋书ID
        public string talentBookID
        {
            get;
            private set;
        }

        public HeroFreeTalentTreeRecordInfo()
        {
        }
        /// <summary>
        /// Column 0 is read as an int for nodeID and column 1 as a string for talentBookID. The
        /// row's column types must match this.
        /// </summary>
        public void SetDate(VarStore varStore)
        {
            int pos = 0;
            nodeID = varStore.GetInt(pos++);
            talentBookID = varStore.GetString(pos++);
        }

    }

    /// <summary>
    ///  天赋书列表
    /// </summary>
    public class HeroFreeTalentTreeRecord : ViewObjRecord<HeroFreeTalentTreeRecordInfo>
    {
        public HeroFreeTalentTreeRecord(int serial) : base(Civilization.GameLogic.Define.DataViewNameDefine.VIEWPORT_HERO, serial, Civilization.GameLogic.Define.ItemRecordNameDef.FreeTalentTreeRec)
        {
        }

        protected override void ReadItemData(int row, HeroFreeTalentTreeRecordInfo item, VarStore varStore)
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
        /// Nothing happens past the null and item-index check.
        /// </summary>
        private void OnSkillRecordChange(RecordMode mode, ViewObjRecord<HeroFreeTalentTreeRecordInfo> record, HeroFreeTalentTreeRecordInfo item, int row)
        {
            if (record == null || record.mstrItemIndex != mstrItemIndex)
            {
                return;
            }
        }

        public void DelayQueryData()
        {
            // The prefix combined with mstrItemIndex gives each record instance its own timer
            // name.
            Helper.Timer.CreateNormalTimer(API.StringHelper.StringBuilder("DelayQueryHeroFreeTalentTreeData", mstrItemIndex), 1f, OnDelayQueryData);
        }
        private void OnDelayQueryData(VarStore var)
        {
            QueryData();
        }
    }

}
