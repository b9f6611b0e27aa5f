/*
 * Supplies the guild-occupation criterion text by filling the "TaskOccupyGuild" task string with
 * current, then total progress. It returns an empty string when the task data or main info is
 * missing, and the constructor sets the matching criteria type.
 */
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Xml.Serializer;
using UnityEngine;

namespace Civilization.GameLogic.Task
{
    public class TaskOccupyGuild : TaskTypeBase
    {
        private string Fromat = "TaskOccupyGuild";
        public TaskOccupyGuild()
        {
            TaskCriteriaType = TaskCriteriaTypes.TASK_CRITERIA_TYPE_GUILD_OCCUPY;
        }

        public override void Init() {}
        public override string ResolveCriteriaSingle(TaskData taskData, TaskMainInfo mainInfo)
        {
            if (taskData != null && mainInfo != null)
            {
                return API.Text.GetTaskString(Fromat,taskData.CurrentProgress,taskData.TotalProgress);
            }
            return string.Empty;
        }

        public override void Destroy()
        {
            base.Destroy();
        }
    }
}
