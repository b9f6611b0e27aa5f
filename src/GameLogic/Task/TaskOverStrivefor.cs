/*
 * Supplies the strive-for criterion text through the "TaskCityDesc" task string, using the
 * criteria type set in the constructor. With a null task or info it returns an empty string.
 */
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Xml.Serializer;
using UnityEngine;

namespace Civilization.GameLogic.Task
{
    public class TaskOverStrivefor : TaskTypeBase
    {
        private string Fromat = "TaskCityDesc";
        public TaskOverStrivefor()
        {
            TaskCriteriaType = TaskCriteriaTypes.TASK_CRITERIA_OVER_STRIVEFOR;
        }

        public override void Init() { }

        public override string ResolveCriteriaSingle(TaskData taskData, TaskMainInfo mainInfo)
        {
            if (taskData != null && mainInfo != null)
            {
                // Arguments go total first, then current progress, so the text's first placeholder
                // shows the goal.
                return API.Text.GetTaskString(Fromat, taskData.TotalProgress, taskData.CurrentProgress);
            }
            return string.Empty;
        }

        public override void Destroy()
        {
            base.Destroy();
        }

    }
}
