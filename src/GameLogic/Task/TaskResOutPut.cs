/*
 * Formats the all-resource output criterion by placing the raw CriteriaInfo string ahead of
 * current and total progress in the "TaskResOutPut" text. Either argument being null yields an
 * empty string.
 */
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Xml.Serializer;
using UnityEngine;

namespace Civilization.GameLogic.Task
{
    public class TaskResOutPut : TaskTypeBase
    {
        private string Fromat = "TaskResOutPut";
        public TaskResOutPut()
        {
            TaskCriteriaType = TaskCriteriaTypes.TASK_CRITERIA_TYPE_ALL_RES_OUTPUY;
        }

        public override void Init() { }

        public override string ResolveCriteriaSingle(TaskData taskData, TaskMainInfo mainInfo)
        {
            if (taskData != null && mainInfo != null)
            {
                // CriteriaInfo is not parsed, so it appears exactly as configured.
                return API.Text.GetTaskString(Fromat,mainInfo.CriteriaInfo,taskData.CurrentProgress,taskData.TotalProgress);
            }
            return string.Empty;
        }

        public override void Destroy()
        {
            base.Destroy();
        }
    }
}
