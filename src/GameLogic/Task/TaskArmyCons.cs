/*
 * Supplies the progress text for the TASK_CRITERIA_TYPE_ARMY_CONS objective. The constructor sets
 * the criterion type and Init does nothing. ResolveCriteriaSingle fills the "TaskArmyCons" text
 * with the progress counts.
 */
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Xml.Serializer;

namespace Civilization.GameLogic.Task
{
    /// <summary>
    /// Objective for redistributing population.
    /// </summary>
    public class TaskArmyCons : TaskTypeBase
    {
        private string Fromat = "TaskArmyCons";
        public TaskArmyCons()
        {
            TaskCriteriaType = TaskCriteriaTypes.TASK_CRITERIA_TYPE_ARMY_CONS;
        }

        public override void Init() { }

        public override string ResolveCriteriaSingle(TaskData taskData, TaskMainInfo mainInfo)
        {
            if (taskData != null && mainInfo != null)
            {
                // mainInfo is only null-checked and is not used in the text. For example, 2 of 5
                // passes 2 and 5.
                return API.Text.GetTaskString(Fromat, taskData.CurrentProgress, taskData.TotalProgress);
            }
            return string.Empty;
        }
    }
}
