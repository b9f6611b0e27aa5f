/*
 * Supplies the PvP exploit criterion text through the "TaskSaturdayWarDesc" task string, with the
 * criteria type set in the constructor and an empty string for null input.
 */
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Xml.Serializer;
using UnityEngine;

namespace Civilization.GameLogic.Task
{
    public class TaskPVP : TaskTypeBase
    {
        private string Fromat = "TaskSaturdayWarDesc";
        public TaskPVP()
        {
            TaskCriteriaType = TaskCriteriaTypes.TASK_CRITERIA_PVP_GET_EXPLOIT;
        }

        public override void Init() { }

        public override string ResolveCriteriaSingle(TaskData taskData, TaskMainInfo mainInfo)
        {
            if (taskData != null && mainInfo != null)
            {
                // Total progress is the first argument and current progress the second.
                return API.Text.GetTaskString(Fromat, taskData.TotalProgress, taskData.CurrentProgress);
            }
            return string.Empty;
        }

        public override void Destroy()
        {
            base.Destroy();
        }
    }
}
