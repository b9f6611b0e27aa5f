/*
 * Turns battle report rows into BaseReportData objects and hands them to the UI as
 * BattleReportUnit objects. SetDate reads a row's twelve columns, and ReportUnitData copies those
 * values into a cached unit each time it is read. ReportRecBase offers lookups by report UID, by
 * flow id and by count. The subclasses differ only in record name and in the isSub flag they pass:
 * the overlay record marks its items as sub items, and the personal and favorites records do not.
 */
using Civilization.Core.Net;
using Civilization.Core.Var;
using System.Collections.Generic;
using Civilization.GameLogic.UI;

namespace Civilization.GameLogic.ServerData
{
    public class BaseReportData
    {
        /// <summary>
        /// Holds one cached unit per report, created on the first read of ReportUnitData and reused
        /// after that.
        /// </summary>
        private BattleReportUnit _ReportUnitData;

        /// <summary>
        /// 战报数据  报告记录表使用
        /// </summary>
        public BaseReportData()
        {

        }

        /// <summary>
        /// 填充数据
        /// </summary>
        /// <param name="varStore"></param>
        public void SetDate(VarStore varStore, bool isSub = false)
        {
            // Columns are read by fixed index: the time at 0, the UID string at 1, shorts at 2 to
            // 10 with three of them cast to enums, and the detail text at 11 read as a wide
            // string.
            int index = 0;
            battleTime = varStore.GetInt64(index++);
            uID = varStore.GetString(index++);
            subType = (ShowAttack)varStore.GetShort(index++);
            posX = varStore.GetShort(index++);
            posY = varStore.GetShort(index++);
            resultType = (FightResultType)varStore.GetShort(index++);
            isRead = varStore.GetShort(index++);
            isCollect = varStore.GetShort(index++);
            attackResult = (AttackResult)varStore.GetShort(index++);
            subItemNums = varStore.GetShort(index++);
            // The stored count is one less than the column value: a row with 3 gives 2, a row with
            // 1 gives 0, and a row with 0 gives -1.
            subItemNums--; //因为子项目只要容器总数
            flowId = varStore.GetShort(index++);
            unitStr = varStore.GetWideStr(index++);
            // isSubItem has no column of its own; its value comes only from the caller's flag,
            // which ReportOverlayRec sets to true.
            isSubItem = isSub;
        }
        
        /// <summary>
        ///  战报时间（该战报生份的时间）
        /// </summary>
        public long battleTime  { get; private  set; }
        /// <summary>
        /// 战报UID（战报唯一标示）
        /// </summary>
        public string uID { get; private set; }
        /// <summary>
        /// 战报类型（什么事件触发的战报）
        /// </summary>
        public ShowAttack subType { get; private set; }

        /// <summary>
        /// 地块X
        /// </summary>
        public short posX { get; private set; }

        /// <summary>
        /// 地块Y
        /// </summary>
        public short posY { get; private set; }

        /// <summary>
        /// 战报类型（输赢，侦查等）
        /// </summary>
        public FightResultType resultType { get; private set; }

        /// <summary>
        /// 是否已读
        /// </summary>
        public short isRead { get; private set; }

        /// <summary>
        /// 是否设置为收藏
        /// </summary>
        public short isCollect { get; private set; }

        /// <summary>
        /// 战斗胜利方：胜利｜POV失败｜失败｜平局｜防守方城墙摧毁攻方胜利
        /// 攻击模式：胜利｜失败｜战败后留下｜POV胜利
        /// 侦查模式：胜利
        /// </summary>
        public AttackResult attackResult { get; private set; }

        /// <summary>
        /// 包含的事件数量（大于1说明是一个总容器）
        /// </summary>
        public short subItemNums { get; private set; }

        /// <summary>
        /// 归属战斗ID(把一个容器和里面的子项目绑在一起)
        /// </summary>
        public short flowId { get; private set; }

        /// <summary>
        /// 战报详细消息
        /// </summary>
        public string unitStr { get; private set; }

        public bool isSubItem { get; private set; }

        public BattleReportUnit ReportUnitData
        {
            get
            {
                // Every get overwrites the copied fields of the cached unit and passes unitStr to
                // SetItemInfo again. Callers therefore share one instance per report, and any edit
                // to those fields is lost on the next get. Fields not copied here, such as
                // mItemArrowState, keep their last value.
                if (_ReportUnitData == null)
                    _ReportUnitData = new BattleReportUnit();
                
                _ReportUnitData.mBrrColDate = battleTime;
                _ReportUnitData.mstrBrrColUid = uID;
                _ReportUnitData.mBrrColSubType = (int)subType;
                _ReportUnitData.mBrrColPosX = posX;
                _ReportUnitData.mBrrColPosY = posY;
                _ReportUnitData.mBrrColResult = (int)resultType;
                _ReportUnitData.mBrrColIsRead = isRead;
                _ReportUnitData.mBrrColIsCollect = isCollect;
                _ReportUnitData.mOccupyState = attackResult;
                _ReportUnitData.mSubItemNums = subItemNums;
                _ReportUnitData.mFlowId = flowId;
                _ReportUnitData.SetItemInfo(unitStr, false);
                _ReportUnitData.mIsFatherItem = !isSubItem;
                // subItemIndex takes the adjusted count only when that count exceeds 1: a column
                // value of 3 leaves subItemNums at 2 and gives index 2, while a column value of 2
                // leaves 1 and gives -1.
                _ReportUnitData.subItemIndex = subItemNums > 1 ? (subItemNums)  : (-1);
                return _ReportUnitData;
            }
             private set
            {
                _ReportUnitData = value;
            }
        }
    }

    /// <summary>
    ///       战报客户端记录基类
    /// </summary>
    public class ReportRecBase : Record<BaseReportData>
    {
        public ReportRecBase(string recordName) : base(recordName)
        {

        }
        
        /// <summary>
        /// 通过战报UID 查询列表中的数据
        /// </summary>
        /// <returns></returns>
        public BaseReportData GetRecordDataByBattleUID(string uid)
        {
            // Scans the list and returns the first report whose uID equals uid by string equality,
            // or null.
            for (int k = 0; k < Data.Count; k++)
            {
                if (Data[k].uID == uid)
                {
                    return Data[k];
                }
            }
            return null;
        }


        /// <summary>
        /// 通过流水Id返回 战报数据列表
        /// </summary>
        /// <param name="flowId"></param>
        /// <returns></returns>
        public List<BaseReportData> GetRecordDataByFlowId(int flowId)
        {
            // Collects every report with the given flowId in list order; no match gives an empty
            // list, not null. The short field widens to int for the comparison.
            var t = new List<BaseReportData>();
            for (int k = 0; k < Data.Count; k++)
            {
                if (Data[k].flowId == flowId)
                {
                    t.Add(Data[k]);
                }
            }
            return t;
        }


        /// <summary>
        /// 根据流水ID 获取该流水下的所有战报子单位
        /// </summary>
        /// <param name="flowId"></param>
        /// <returns></returns>
        public List<BattleReportUnit> GetUnitDataByFlowId(int flowId)
        {
            // Uses the same filter as GetRecordDataByFlowId, but each entry is the report's cached
            // unit, refreshed by the ReportUnitData getter as it is added.
            List<BattleReportUnit> list = new List<BattleReportUnit>();
            for (int k = 0; k < Data.Count; k++)
            {
                if (Data[k].flowId == flowId)
                {
                    list.Add(Data[k].ReportUnitData);
                }
            }
            return list;
        }

        public List<BattleReportUnit> GetUnitDataByCount(int count)
        {
            // Returns the first count reports in list order, or all of them when count is larger.
            // The list is presized to count, so a negative count makes the List constructor throw
            // ArgumentOutOfRangeException.
            List<BattleReportUnit> list = new List<BattleReportUnit>(count);
            for (int k = 0; k < Data.Count; k++)
            {
                if (k >= count)
                    break;
                list.Add(Data[k].ReportUnitData);
            }
            return list;
        }

        /// <summary>
        /// 获取指定数量的战报列表
        /// </summary>
        /// <param name="count"></param>
        /// <param name="arrowStateDic">包含arrow是否达成的信息</param>
        /// <returns></returns>
        public List<BattleReportUnit> GetUnitDataByCount(int count, Dictionary<string, BattleReportArrowState> arrowStateDic)
        {
            List<BattleReportUnit> list = new List<BattleReportUnit>(count);
            BattleReportUnit report = null;
            for (int k = 0; k < Data.Count; k++)
            {
                if (k >= count)
                    break;
                report = Data[k].ReportUnitData;
                if (report != null)
                {
                    // The arrow state keyed by report UID is written onto the cached unit. The
                    // getter never copies mItemArrowState, so the value stays on that unit for
                    // later calls that return it.
                    if (arrowStateDic != null && arrowStateDic.ContainsKey(report.mstrBrrColUid))
                    {
                        report.mItemArrowState = arrowStateDic[report.mstrBrrColUid];
                    }
                    list.Add(report);
                }
            }
            return list;
        }

        /// <summary>
        /// 通过战报UID 查询列表中的数据
        /// </summary>
        /// <param name="uid"></param>
        /// <returns></returns>
        public BattleReportUnit GetUnitDataByBattleUID(string uid)
        {
            for (int k = 0; k < Data.Count; k++)
            {
                if (Data[k].uID == uid)
                {
                    return Data[k].ReportUnitData;
                }
            }
            return null;
        }
       

    }


    /// <summary>
    /// 个人战报表
    /// </summary>
    public class ReportPersonallyRec : ReportRecBase
    {
        public ReportPersonallyRec() : base(Civilization.GameLogic.Define.RecordNameDefine.REPORT_PERSONALL)
        {
        }
        protected override void ReadItemData(int row, BaseReportData item, VarStore varStore)
        {
            // Personal reports are read with isSub left false, so their units are marked as father
            // items.
            item.SetDate(varStore);
        }
    }

    /// <summary>
    /// 收藏战报表
    /// </summary>
    public class ReportCollectRec : ReportRecBase
    {
        public ReportCollectRec() : base(Civilization.GameLogic.Define.RecordNameDefine.REPORT_FAVORITES)
        {
        }
        protected override void ReadItemData(int row, BaseReportData item, VarStore varStore)
        {
            // Favorites are read the same way as personal reports, so their units are also father
            // items.
            item.SetDate(varStore);
        }
    }

    /// <summary>
    /// 联盟战报表
    /// </summary>
    public class ReportOverlayRec : ReportRecBase
    {
        public ReportOverlayRec() : base(Civilization.GameLogic.Define.RecordNameDefine.REPORT_OVERLAY)
        {
        }
        protected override void ReadItemData(int row, BaseReportData item, VarStore varStore)
        {
            // Passing true makes every overlay report a sub item, so its unit's mIsFatherItem is
            // false.
            item.SetDate(varStore , true);
        }
    }
}
