using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Xml.Serializer;

namespace Civilization.GameLogic.Task
{
    /// <summary>
    /// Objective for raising soldiers.
    /// </summary>
    public class TaskCreatArmy : TaskTypeBase
    {
        private string Fromat = "TaskCreatArmy";
        public TaskCreatArmy()
        {
            TaskCriteriaType = TaskCriteriaTypes.TASK_CRITERIA_TYPE_CREATE_ARMY;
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
