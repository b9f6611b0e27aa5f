/*
 * Holds the player's trade house caravan tasks. Each row is decoded by TradeHouseTaskData.SetDate
 * from indexed columns into route, army, state, timing, price and reward fields, and two
 * colon-separated strings are turned into a list of reward indices and a map from each index to an
 * item name and count. TradeHouseTaskRecord fills one item per row through ReadItemData and offers
 * first-match lookups by task UID, army UID, target trade ID, source trade ID or both, plus a
 * count of tasks still in progress.
 */
using Civilization.Core.Net;
using Civilization.Core.Var;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Task;
using ClientNet;
using System.Collections.Generic;

namespace Civilization.GameLogic.ServerData
{
    public class TradeHouseTaskData
    {
        /// <summary>
        /// Bounds of the task states the trade house dialog tells apart: no task yet, a task under
        /// way, and the last state before the task is complete (every reward box taken).
        /// </summary>
        public static class eTradeTaskState
        {
            public const SearborneTradeDataService.TaskState GetBoxTask = SearborneTradeDataService.TaskState.TH_TASK_STATE_NULL;
            public const SearborneTradeDataService.TaskState OnGoingTradeTask = SearborneTradeDataService.TaskState.TH_TASK_STATE_SRC_TO_DST;
            public const SearborneTradeDataService.TaskState GetAllBoxTask = SearborneTradeDataService.TaskState.TH_TASK_STATE_GETTED_REWARD;
        }

        public TradeHouseTaskData()
        {
        }

        /// <summary>
        /// 数据更新
        /// </summary>
        /// <param name="varStore">数据v</param>
        public void SetDate(VarStore varStore, bool isSub = false)
        {
            // Every field is read by column index, so the sequence of idx++ reads fixes the
            // expected column layout; inserting or moving a read shifts every field after it.
            int idx = 0;

            TaskUID = varStore.GetString(idx++);
            SrcTradeID = varStore.GetInt(idx++);
            TargetTradeID = varStore.GetInt(idx++);
            ArmyUID = varStore.GetString(idx++);
            TaskState = (SearborneTradeDataService.TaskState)varStore.GetInt(idx++);
            TaskBeginTime = varStore.GetInt64(idx++);
            TaskEndTime = varStore.GetInt64(idx++);
            TaskShopCap = varStore.GetInt(idx++);
            TaskSrcBuyPrice = varStore.GetInt(idx++);
            TargetSalePrice = varStore.GetInt(idx++);
            MaxTaskFreeCount = varStore.GetInt(idx++);
            TaskUsedCount = varStore.GetInt(idx++);

            // The reward index column is a ':' separated list; TaskIndexList is always rebuilt as
            // a new list and stays empty when parsing yields null, so ObtainRewardCount then
            // reports 0.
            var taskRewards = API.Tools.ParseIntArray(varStore.GetString(idx++), ':');
            TaskIndexList = new List<int>();
            if (taskRewards != null)
            {
                TaskIndexList.AddRange(taskRewards);
            }

            TaskPathString = varStore.GetString(idx++);
            TaskDistanceMul = varStore.GetInt(idx++);
            DropID = varStore.GetInt(idx++);
            
            // The item group string is read here but parsed only after ActualProfit and TaskColor,
            // because those two columns follow it in the row.
            string strGroupItem = varStore.GetString(idx++);
            ActualProfit = varStore.GetInt(idx++);
            TaskColor = varStore.GetInt(idx++);

            // Group i pairs with TaskIndexList[i]. Example: indices [3, 5] and "wood,2:iron,4"
            // give {3: ("wood", 2), 5: ("iron", 4)}; a group that does not split into exactly two
            // parts is skipped.
            ItemGroupDic = new Dictionary<int, KeyValuePair<string, int>>();
            string[] itemGroups = API.StringHelper.Split(strGroupItem, ':');
            if (itemGroups != null && itemGroups.Length > 0)
            {
                for (int i = 0; i < itemGroups.Length; i++)
                {
                    // Groups beyond the number of reward indices have no index to pair with, so
                    // parsing stops there.
                    if (i >= TaskIndexList.Count)
                    {
                        break;
                    }
                    int TaskIndex = TaskIndexList[i];
                    string[] itemgroup = API.StringHelper.Split(itemGroups[i], ',');
                    if (itemgroup != null && itemgroup.Length == 2)
                    {
                        int Count = API.Tools.IntParse(itemgroup[1], 0);
                        KeyValuePair<string, int> strCount = new KeyValuePair<string, int>(itemgroup[0], Count);
                        // If the same index appears twice, the later group replaces the earlier
                        // one.
                        if (!ItemGroupDic.ContainsKey(TaskIndex))
                        {
                            ItemGroupDic.Add(TaskIndex, strCount);
                        }
                        else
                        {
                            ItemGroupDic[TaskIndex] = strCount;
                        }
                    } 
                }
            }
        }

        public string TaskUID { get; private set; } //1、商队创建时，TaskUID就等于 mySrcTradeId
         public int SrcTradeID { get; private set; }
         public int TargetTradeID { get; private set; }
         public string ArmyUID { get; private set; }
         public SearborneTradeDataService.TaskState TaskState { get; private set; } //1。已派遣  2。已到达 3。已完成   4。队伍消失
         public long TaskBeginTime { get; private set; }
         public long TaskEndTime { get; private set; }
         public int TaskShopCap { get; private set; }
         public int TaskSrcBuyPrice { get; private set; }
         public int TargetSalePrice { get; private set; }
         public int MaxTaskFreeCount { get; private set; }  //某起点商站得到某个道具总剩余次数
         public int TaskUsedCount { get; private set; }
         public List<int> TaskIndexList { get; private set; }
         /// <summary>
         /// Counts the parsed reward indices, and is 0 before SetDate has run.
         /// </summary>
         public int ObtainRewardCount //剩余领取次数
        {
            get 
            {
                if (TaskIndexList == null)
                {
                    return 0;
                }
                return TaskIndexList.Count;
            }
         }
         public string TaskPathString { get; private set; }
         public int TaskDistanceMul { get; private set; }
         public int DropID { get; private set; }
         public int ActualProfit { get; private set; }
         /// <summary>
         /// Uses the role's TradeCap rather than this task's TaskShopCap. Example: sale price 12,
         /// buy price 10 and TradeCap 50 give (12 - 10) * 50 = 100; a sale price below the buy
         /// price yields a negative value.
         /// </summary>
         public int TotalProfit { get {
                 return (TargetSalePrice - TaskSrcBuyPrice) * API.Role.TradeCap;
             } } //这里做了一次运算  显示在交易行的预计收益
         public int TaskColor { get; private set; }
         public Dictionary<int, KeyValuePair<string, int>> ItemGroupDic { get; private set; }
    }

    public class TradeHouseTaskRecord : Record<TradeHouseTaskData>
    {
        public TradeHouseTaskRecord() : base(Civilization.GameLogic.Define.RecordNameDefine.PLAYER_TRADE_HOUSE_DATA_REC)
        {
        }

        protected override void ReadItemData(int row, TradeHouseTaskData item, VarStore varStore)
        {
            item.SetDate(varStore);
        }

        /// <summary>
        /// Each lookup below is a linear scan that returns the first matching row, or null when
        /// Data is null or no row matches.
        /// </summary>
        public TradeHouseTaskData GetDataByTaskUID(string taskUID)
        {
            if (Data != null)
            {
                for (int i = 0; i < Data.Count; i++)
                {
                    if (Data[i].TaskUID == taskUID)
                    {
                        return Data[i];
                    }
                }
            }
            return null;
        }

        public TradeHouseTaskData GetDataByArmyUID(string armyUID)
        {
            if (Data != null)
            {
                for (int i = 0; i < Data.Count; i++)
                {
                    if (Data[i].ArmyUID == armyUID)
                    {
                        return Data[i];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Matches on TargetTradeID only, so with several tasks to the same target it returns
        /// whichever comes first in Data.
        /// </summary>
        public TradeHouseTaskData GetDataByTragetTradeUID(int tragetTradeUID)
        {
            if (Data != null)
            {
                for (int i = 0; i < Data.Count; i++)
                {
                    if (Data[i].TargetTradeID == tragetTradeUID)
                    {
                        return Data[i];
                    }
                }
            }
            return null;
        }

        public TradeHouseTaskData GetDataBySourceTradeUID(int srcTradeUID)
        {
            if (Data != null)
            {
                for (int i = 0; i < Data.Count; i++)
                {
                    if (Data[i].SrcTradeID == srcTradeUID)
                    {
                        return Data[i];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Requires both the target and the source trade IDs to match, picking out a single route.
        /// </summary>
        public TradeHouseTaskData GetDataBySTTradeUID(int targetTradeID,int srcTradeID)
        {
            if (Data != null)
            {
                for (int i = 0; i < Data.Count; i++)
                {
                    if (Data[i].TargetTradeID == targetTradeID && Data[i].SrcTradeID == srcTradeID)
                    {
                        return Data[i];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Counts tasks whose state is neither TH_TASK_STATE_COMPLETE nor TH_TASK_STATE_NONE, so
        /// all other states count as in progress; returns 0 when Data is null.
        /// </summary>
        public int GetTradeCount()
        {
            if (Data != null)
            {
                int Count = 0;
                for (int i = 0; i < Data.Count; i++)
                {
                    if (Data[i].TaskState != SearborneTradeDataService.TaskState.TH_TASK_STATE_COMPLETE && Data[i].TaskState != SearborneTradeDataService.TaskState.TH_TASK_STATE_NONE)
                    {
                        Count++;
                    }
                }
                return Count;
            }
            return 0;
        }
    }
}
