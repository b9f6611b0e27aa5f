/*
 * Supplies the salvage criterion text by filling the "TaskSalvage" task string with current, then
 * total progress. The constructor sets the criteria type, and a null task or info returns an empty
 * string.
 */
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Xml.Serializer;
using UnityEngine;

namespace Civilization.GameLogic.Task
{
    public class TaskSalvage : TaskTypeBase
    {
        private string Fromat = "TaskSalvage";
        public TaskSalvage()
        {
            TaskCriteriaType = TaskCriteriaTypes.TASK_CRITERIA_SALVAGE;
        }

        public override void Init() {}

        public override string ResolveCriteriaSingle(TaskData taskData, TaskMainInfo mainInfo)
        {
            if (taskData != null && mainInfo != null)
            {
                return API.Text.GetTaskString(Fromat,taskData.CurrentProgress,taskData.TotalProgress);
            }
            return string.Empty;
        }

        public override void Destroy()
        {
            base.Destroy();
        }

    }
}
