using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Xml.Serializer;

namespace Civilization.GameLogic.Task
{
    /// <summary>
    /// Objective for alliance contribution.
    /// </summary>
    public class TaskCriteriaTypeGuildContribution : TaskTypeBase
    {
        private string Fromat = "TaskCriteriaTypeGuildContribution";
        public TaskCriteriaTypeGuildContribution()
        {
            TaskCriteriaType = TaskCriteriaTypes.TASK_CRITERIA_TYPE_GUILD_CONTRIBUTION;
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
