using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Xml.Serializer;

namespace Civilization.GameLogic.Task
{
    /// <summary>
    /// Objective for arena score.
    /// </summary>
    public class TaskCriteriaTypeArenaScore : TaskTypeBase
    {
        private string Fromat = "TaskCriteriaTypeArenaScore";
        public TaskCriteriaTypeArenaScore()
        {
            TaskCriteriaType = TaskCriteriaTypes.TASK_CRITERIA_TYPE_ARENA_SCORE;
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
