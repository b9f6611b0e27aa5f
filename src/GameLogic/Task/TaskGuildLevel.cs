/*
 * Builds the progress text for a guild level task. CriteriaInfo is parsed as the required level,
 * and the level, current progress and total progress fill the task text keyed by Fromat.
 */
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Xml.Serializer;
using UnityEngine;

namespace Civilization.GameLogic.Task
{
    public class TaskGuildLevel : TaskTypeBase
    {
        private string Fromat = "TaskGuildLevel";
        public TaskGuildLevel() : base()
        {
            TaskCriteriaType = TaskCriteriaTypes.TASK_CRITERIA_TYPE_GUILD_LEVEL;
        }

        public override void Init()
        {

        }

        public override string ResolveCriteriaSingle(TaskData taskData, TaskMainInfo mainInfo)
        {
            // An empty CriteriaInfo returns an empty string before any parsing.
            if (taskData != null && mainInfo != null && !string.IsNullOrEmpty(mainInfo.CriteriaInfo))
            {
                // Parsed with 0 passed as IntParse's default argument.
                int level = API.StringHelper.IntParse(mainInfo.CriteriaInfo, 0);
                return API.Text.GetTaskString(Fromat, level, taskData.CurrentProgress, taskData.TotalProgress);
            }

            return string.Empty;
        }

        public override void Destroy()
        {
            base.Destroy();
        }
    }
}
