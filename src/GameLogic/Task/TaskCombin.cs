/*
 * Supplies the progress text for the TASK_CRITERIA_COMBIN_STAR4_HERO objective. The constructor
 * sets the criterion type and Init does nothing. ResolveCriteriaSingle fills the "TaskCombin" text
 * with the current and total progress.
 */
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Xml.Serializer;

namespace Civilization.GameLogic.Task
{
    /// <summary>
    /// Objective for completing a four-star hero combination.
    /// </summary>
    public class TaskCombin : TaskTypeBase
    {
        private string Fromat = "TaskCombin";
        public TaskCombin()
        {
            TaskCriteriaType = TaskCriteriaTypes.TASK_CRITERIA_COMBIN_STAR4_HERO;
        }

        public override void Init() { }

        public override string ResolveCriteriaSingle(TaskData taskData, TaskMainInfo mainInfo)
        {
            if (taskData != null && mainInfo != null)
            {
                // mainInfo is only null-checked; the text comes from task data alone. For example,
                // 1 of 3 passes 1 and 3.
                return API.Text.GetTaskString(Fromat, taskData.CurrentProgress, taskData.TotalProgress);
            }
            return string.Empty;
        }
    }
}
