using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Xml.Serializer;

namespace Civilization.GameLogic.Task
{
    /// <summary>
    /// Objective for trading in the limited-time shop.
    /// </summary>
    public class TaskExchange : TaskTypeBase
    {
        private string Fromat = "TaskExchange";
        public TaskExchange()
        {
            TaskCriteriaType = TaskCriteriaTypes.TASK_CRITERIA_TYPE_EXCHANGE;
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
