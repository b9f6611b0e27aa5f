/*
 * Builds the text for a task whose criterion is a single world area ID. The ID comes from the
 * task's CriteriaInfo and is looked up through the WorldAreaSerializer. The area's TrueName is
 * then passed through the region text table and inserted with the task's progress into a task text
 * format. ResolveCriteriaSingle uses a fixed format key, while ResolveDes uses the per-task
 * description key and falls back to the base description.
 */
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Lanuch.Serializer;
using Civilization.Launch.Helpers;
using Civilization.Logic.InnerCity;
using System;
namespace Civilization.GameLogic.Task {
    /// <summary>
    /// 探索进入特殊区域 
    /// </summary>
    public class TaskSearchMoneyRegion : TaskTypeBase {
        /// <summary>
        /// Task text key for the criteria line; its arguments are the region name, current progress
        /// and total progress, in that order.
        /// </summary>
        private string Fromat = "TaskSearchMoneyRegionDesc";
        public TaskSearchMoneyRegion() {
            this.TaskCriteriaType = TaskCriteriaTypes.TASK_CRITERIA_SEARCH_TASK_D;
       
        }
        public override void Init() {
            
        }
        public override string ResolveCriteriaSingle(TaskData taskData ,TaskMainInfo mainInfo)
        {
            if (taskData != null && mainInfo!=null) {
                int AreaID = 0;
                string TrueName = string.Empty;
                // CriteriaInfo is split on ':' with empty pieces dropped, so "1005" gives one
                // token and "1005:2" gives two, which is rejected below.
                string[] strtemp = API.StringHelper.Split(mainInfo.CriteriaInfo, ':', StringSplitOptions.RemoveEmptyEntries);
                if (strtemp.Length == 1) {
                    AreaID = strtemp[0].IntParse();
                    WorldAreaSerializer allarea = API.Serial.GetSerializer<Civilization.Lanuch.Serializer.WorldAreaSerializer>();
                    if (allarea != null)
                    {
                        WorldAreaInfo areainfo = allarea.GetWorldAreaInfo(AreaID);
                        if (areainfo != null)
                        {
                           // Stays empty when the serializer or the area entry is missing; the
                           // text is still built, with an empty region name.
                           TrueName = API.Text.GetRegionString( areainfo.TrueName);
                        }
                    }
                    return API.Text.GetTaskString(this.Fromat,TrueName, taskData.CurrentProgress, taskData.TotalProgress);
                }
            }
            // Reached when either argument is null or CriteriaInfo does not split into exactly one
            // token.
            return string.Empty;
        }
        public override string ResolveDes(TaskData taskData, TaskMainInfo mainInfo)
        {
            if (taskData != null && mainInfo != null)
            {
                int AreaID = 0;
                string TrueName = string.Empty;
                string[] strtemp = API.StringHelper.Split(mainInfo.CriteriaInfo, ':', StringSplitOptions.RemoveEmptyEntries);
                if (strtemp.Length == 1)
                {
                    AreaID = strtemp[0].IntParse();
                    WorldAreaSerializer allarea = API.Serial.GetSerializer<Civilization.Lanuch.Serializer.WorldAreaSerializer>();
                    if (allarea != null)
                    {
                        WorldAreaInfo areainfo = allarea.GetWorldAreaInfo(AreaID);
                        if (areainfo != null)
                        {
                            TrueName = API.Text.GetRegionString(areainfo.TrueName);
                        }
                    }
                    // Same region lookup as above, but the format comes from the task's own
                    // description key, so each task ID can word the line differently.
                    return API.Text.GetTaskString(TaskDefine.TaskDes(taskData.TaskID), TrueName, taskData.CurrentProgress, taskData.TotalProgress);
                }
            }
            // Falls back to the plain description when the criterion cannot be read.
            return base.ResolveDes(taskData, mainInfo);
        }
        public override void Destroy()
        {
            base.Destroy();
        }
    }
}
