using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Xml.Serializer;

namespace Civilization.GameLogic.Task
{
    /// <summary>
    /// Objective for evolving a given hero.
    /// </summary>
    public class TaskEvolve : TaskTypeBase
    {
        private string Fromat = "TaskEvolve";
        public TaskEvolve()
        {
            TaskCriteriaType = TaskCriteriaTypes.TASK_CRITERIA_HERO_EVOLVE;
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
