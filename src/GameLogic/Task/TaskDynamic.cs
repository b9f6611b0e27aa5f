using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Xml.Serializer;

namespace Civilization.GameLogic.Task
{
    /// <summary>
    /// Objective for holding a number of dynamic resource cities.
    /// </summary>
    public class TaskDynamic : TaskTypeBase
    {
        private string Fromat = "TaskDynamic";
        public TaskDynamic()
        {
            TaskCriteriaType = TaskCriteriaTypes.TASK_CRITERIA_DYNAMICRES_COUNT;
        }

        public override void Init() { }

        public override string ResolveCriteriaSingle(TaskData taskData, TaskMainInfo mainInfo)
        {
            // The criterion is a plain number shown before the progress; an empty one gives empty
            // text.
            if (taskData != null && mainInfo != null && !string.IsNullOrEmpty(mainInfo.CriteriaInfo))
            {
                int value = API.StringHelper.IntParse(mainInfo.CriteriaInfo, 0);
                return API.Text.GetTaskString(Fromat, value, taskData.CurrentProgress, taskData.TotalProgress);
            }
            return string.Empty;
        }
    }
}
