/*
 * Formats the occupy criterion through the "TaskABattleDesc" task text. The constructor sets the
 * criteria type, and when either argument is null the result is an empty string.
 */
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Xml.Serializer;
using UnityEngine;

namespace Civilization.GameLogic.Task
{
    public class TaskOccupy : TaskTypeBase
    {
        private string Fromat = "TaskABattleDesc";
        public TaskOccupy()
        {
            TaskCriteriaType = TaskCriteriaTypes.TASK_CRITERIA_OCCUPY_MC;
        }

        public override void Init() {}

        public override string ResolveCriteriaSingle(TaskData taskData, TaskMainInfo mainInfo)
        {
            if (taskData != null && mainInfo != null)
            {
                // Total progress is passed before current progress here, so the text's
                // placeholders are filled in that order.
                return API.Text.GetTaskString(Fromat,taskData.TotalProgress,taskData.CurrentProgress);
            }
            return string.Empty;
        }

        public override void Destroy()
        {
            base.Destroy();
        }

    }
}
