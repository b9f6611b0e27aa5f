/*
 * Supplies the progress text for the TASK_CRITERIA_BEGIN_EVENT objective. The constructor sets the
 * criterion type and Init does nothing. ResolveCriteriaSingle fills the "TaskBeginEvent" text with
 * the current and total progress.
 */
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Xml.Serializer;

namespace Civilization.GameLogic.Task
{
    /// <summary>
    /// Objective met by starting a special story event for the first time.
    /// </summary>
    public class TaskBeginEvent : TaskTypeBase
    {
        private string Fromat = "TaskBeginEvent";
        public TaskBeginEvent()
        {
            TaskCriteriaType = TaskCriteriaTypes.TASK_CRITERIA_BEGIN_EVENT;
        }

        public override void Init() { }

        public override string ResolveCriteriaSingle(TaskData taskData, TaskMainInfo mainInfo)
        {
            if (taskData != null && mainInfo != null)
            {
                // Both arguments must be non-null, or the result is an empty string. For example,
                // 0 of 1 passes 0 and 1.
                return API.Text.GetTaskString(Fromat, taskData.CurrentProgress, taskData.TotalProgress);
            }
            return string.Empty;
        }
    }
}
