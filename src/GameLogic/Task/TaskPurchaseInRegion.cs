/*
 * Describes a trade-purchase task by naming where the trade house stands. CriteriaInfo carries one
 * trade ID, which is looked up in the trade-house configuration. The world map turns the house's
 * PosX and PosZ into a region city name, and the "UI_Trade11" text is appended to it.
 * ResolveCriteriaSingle formats this into the fixed "TaskPurchaseInRegionDesc" text. ResolveDes
 * uses the task's own description key and, when no region name is found, falls back to the trade
 * house's name.
 */
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Xml.Serializer;
using UnityEngine;

namespace Civilization.GameLogic.Task
{
    public class TaskPurchaseInRegion : TaskTypeBase
    {
        private string Fromat = "TaskPurchaseInRegionDesc";

        public TaskPurchaseInRegion()
        {
            TaskCriteriaType = TaskCriteriaTypes.TASK_CRITERIA_TRADE_TALK_TASK_A;
        }

        public override void Init() { }

        public override string ResolveCriteriaSingle(TaskData taskData, TaskMainInfo mainInfo)
        {
            if (taskData != null && mainInfo != null)
            {
                int tradeID = 0;
                string strName = string.Empty;
                string[] Value = API.StringHelper.Split(mainInfo.CriteriaInfo, ':', System.StringSplitOptions.RemoveEmptyEntries);
                // Any piece count other than one yields an empty string.
                if (Value.Length == 1)
                {
                    tradeID = API.StringHelper.IntParse(Value[0],0);
                    DTradeHouseBaseDataSer serializer = API.Serial.GetXmlSerializer<DTradeHouseBaseDataSer>(string.Empty);
                    if (serializer != null)
                    {
                        DTradeHouseBaseDataInfo info = serializer.GetByTradeID(tradeID);
                        // A missing serializer or unknown trade ID leaves the name empty, but the
                        // progress is still formatted.
                        if (info != null)
                        {
                            // The world map manager singleton resolves the coordinates, and its
                            // result is passed through GetRegionString.
                            string tmpName = API.Text.GetRegionString(Scene.World.WorldMapManager.Instance.GetRegionCityName2(info.PosX, info.PosZ));
                            if (!string.IsNullOrEmpty(tmpName))
                            {
                                strName = API.StringHelper.StringBuilder(tmpName,API.Text.GetUIString("UI_Trade11"));
                            }
                        }
                    }
                    return API.Text.GetTaskString(Fromat, strName, taskData.CurrentProgress, taskData.TotalProgress);
                }
                 
            }
            return string.Empty;
        }

        public override string ResolveDes(TaskData taskData, TaskMainInfo mainInfo)
        {
            if (taskData != null && mainInfo != null)
            {
                int tradeID = 0;
                string strName = string.Empty;
                string[] Value = API.StringHelper.Split(mainInfo.CriteriaInfo, ':', System.StringSplitOptions.RemoveEmptyEntries);
                // Malformed criteria here fall back to the base description instead of an empty
                // string.
                if (Value.Length == 1)
                {
                    tradeID = API.StringHelper.IntParse(Value[0], 0);
                    DTradeHouseBaseDataSer serializer = API.Serial.GetXmlSerializer<DTradeHouseBaseDataSer>(string.Empty);
                    if (serializer != null)
                    {
                        DTradeHouseBaseDataInfo info = serializer.GetByTradeID(tradeID);
                        if (info != null)
                        {
                            string tmpName = API.Text.GetRegionString(Scene.World.WorldMapManager.Instance.GetRegionCityName2(info.PosX, info.PosZ));
                            if (!string.IsNullOrEmpty(tmpName))
                            {
                                strName = API.StringHelper.StringBuilder(tmpName, API.Text.GetUIString("UI_Trade11"));
                            }
                            else
                            {
                                // Only ResolveDes uses the trade-name fallback, so the two texts
                                // can show different labels for the same task.
                                strName = API.Text.GetStringPlus(info.TradeName);
                            }
                        }
                    }
                    // The format key comes from TaskDefine.TaskDes for this task ID and is filled
                    // with the name, current progress and total progress.
                    return API.Text.GetTaskString(TaskDefine.TaskDes(taskData.TaskID), strName, taskData.CurrentProgress, taskData.TotalProgress);
                }
            }
            return base.ResolveDes(taskData, mainInfo);
        }

        public override void Destroy()
        {
            base.Destroy();
        }
    }
}
