/*
 * Supplies the progress text for the TASK_CRITERIA_COLLECT objective. The constructor sets the
 * criterion type and Init does nothing. ResolveCriteriaSingle fills the "TaskCollect" text with
 * the current and total progress.
 */
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Xml.Serializer;

namespace Civilization.GameLogic.Task
{
    /// <summary>
    /// Objective for collecting.
    /// </summary>
    public class TaskCollect : TaskTypeBase
    {
        private string Fromat = "TaskCollect";
        public TaskCollect()
        {
            TaskCriteriaType = TaskCriteriaTypes.TASK_CRITERIA_COLLECT;
        }

        public override void Init() { }

        public override string ResolveCriteriaSingle(TaskData taskData, TaskMainInfo mainInfo)
        {
            if (taskData != null && mainInfo != null)
            {
                // A missing task data or main info gives an empty string. For example, 4 of 10
                // passes 4 and 10.
                return API.Text.GetTaskString(Fromat, taskData.CurrentProgress, taskData.TotalProgress);
            }
            return string.Empty;
        }
    }
}
