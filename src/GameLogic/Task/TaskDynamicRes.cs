using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Xml.Serializer;

namespace Civilization.GameLogic.Task
{
    /// <summary>
    /// Objective for gathering at dynamic resource points.
    /// </summary>
    public class TaskDynamicRes : TaskTypeBase
    {
        private string Fromat = "TaskDynamicRes";
        public TaskDynamicRes()
        {
            TaskCriteriaType = TaskCriteriaTypes.TASK_CRITERIA_TYPE_DYNAMIC_RES;
        }

        public override void Init() { }

        public override string ResolveCriteriaSingle(TaskData taskData, TaskMainInfo mainInfo)
        {
            if (taskData != null && mainInfo != null)
            {
                return API.Text.GetTaskString(Fromat, taskData.CurrentProgress, taskData.TotalProgress);
            }
            return string.Empty;
        }
    }
}
