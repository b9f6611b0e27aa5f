/*
 * Maps each trade house source station to a task ID and the list of tasks it has finished. SetDate
 * reads three indexed columns and expands the finished task string into integer pairs.
 * TradeHouseNewTaskUIDRec fills one item per row, finds a row by task ID, and GetDataByTradeID
 * picks the row for a source station, preferring one whose task, looked up in TaskDataService, is
 * ready to submit.
 */
using Civilization.Core.Net;
using Civilization.Core.Var;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Task;
using ClientNet;
using System.Collections.Generic;

namespace Civilization.GameLogic.ServerData
{
    public class TradeHouseNewTaskUID
    {
        public TradeHouseNewTaskUID()
        {
        }
        
        /// <summary>
        /// 数据更新
        /// </summary>
        /// <param name="varStore">数据v</param>
        public void SetDate(VarStore varStore, bool isSub = false)
        {
            int idx = 0;

            SrcTradeID = varStore.GetInt(idx++);
            TaskID = varStore.GetInt(idx++);
            strFinishedTask = varStore.GetString(idx++);
            // The existing list is cleared and kept rather than replaced, so a reused item keeps
            // the same list instance and holds only the pairs from its latest row.
            if(FinishedTaskList != null)
            {
                FinishedTaskList.Clear();
            }
            else
            {
                FinishedTaskList = new List<KeyValuePair<int, int>>();
            }
            // Pairs are ':' separated and each pair is "a,b". Example: "101,2:102,5" gives [(101,
            // 2), (102, 5)]; an empty or null string leaves the list empty.
            if (!string.IsNullOrEmpty(strFinishedTask))
            {
                var res = strFinishedTask.Split(':');
                if (res != null && res.Length > 0)
                {
                    for(int i = 0; i < res.Length; i++)
                    {
                        var tasks = res[i].Split(',');
                        // Pieces with fewer than two parts are skipped, and parts after the second
                        // are ignored.
                        if (tasks != null && tasks.Length > 1)
                        {
                            FinishedTaskList.Add(new KeyValuePair<int, int>(API.Tools.IntParse(tasks[0], 0), API.Tools.IntParse(tasks[1], 0))); 
                        }
                    }
                }
            }
        }

        public int SrcTradeID { get; private set; } //1、商队创建时，SrcTradeID就等于起点商站的ID
        public int TaskID { get; private set; } //任务ID
        public string strFinishedTask { get; private set; } //已完成的任务
        public List<KeyValuePair<int, int>> FinishedTaskList { get; private set; }

    }

    public class TradeHouseNewTaskUIDRec : Record<TradeHouseNewTaskUID>
    {
        public TradeHouseNewTaskUIDRec() : base(Civilization.GameLogic.Define.RecordNameDefine.TRADE_HOUSE_NEW_TASK_UID_REC)
        {
        }

        protected override void ReadItemData(int row, TradeHouseNewTaskUID item, VarStore varStore)
        {
            item.SetDate(varStore);
        }

        /// <summary>
        /// Despite its name this matches on the integer TaskID; it returns the first matching row
        /// or null.
        /// </summary>
        public TradeHouseNewTaskUID GetDataByTaskUID(int TaskID)
        {
            if (Data != null)
            {
                for (int i = 0; i < Data.Count; i++)
                {
                    if (Data[i].TaskID == TaskID)
                    {
                        return Data[i];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The first row with this SrcTradeID is taken, then any later matching row whose task is
        /// TASK_STATUS_CANSUBMIT replaces it, so the last submittable match wins. Example: rows A
        /// (task 1, not submittable) and B (task 2, submittable), both for station 7, return B.
        /// Returns null when Data or the task service is missing or nothing matches.
        /// </summary>
        public TradeHouseNewTaskUID GetDataByTradeID(int SrcTradeID)
        {
            TaskDataService tasks = API.DataService.Get<TaskDataService>();
            TradeHouseNewTaskUID tmpTask = null;
            if (Data != null && tasks != null)
            {
                for (int i = 0; i < Data.Count; i++)
                {
                    if (Data[i].SrcTradeID == SrcTradeID)
                    {
                        if (tmpTask != null)
                        {
                            TaskData TaskData = tasks.GetTaskData(Data[i].TaskID);
                            if (TaskData.TaskState == TaskStatusTypes.TASK_STATUS_CANSUBMIT)
                            {
                                tmpTask = Data[i];
                            }
                        }
                        else
                        {
                            tmpTask = Data[i];
                        }
                    }
                }
            }
            return tmpTask;
        }
    }
}
