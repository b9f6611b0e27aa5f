/*
 * Describes the player-level criterion. The whole CriteriaInfo is parsed as the target level, with
 * no splitting, and formatted with current and total progress into the "TaskPlayerLevel" text.
 */
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Xml.Serializer;
using UnityEngine;

namespace Civilization.GameLogic.Task
{
    public class TaskPlayerLevel : TaskTypeBase
    {
        private string Fromat = "TaskPlayerLevel";
        public TaskPlayerLevel()
        {
            TaskCriteriaType = TaskCriteriaTypes.TASK_CRITERIA_TYPE_PLAYER_LEVEL;
        }

        public override void Init() { }

        public override string ResolveCriteriaSingle(TaskData taskData, TaskMainInfo mainInfo)
        {
            // Empty criteria yields an empty string, so the level placeholder is never filled from
            // a blank value.
            if (taskData != null && mainInfo != null && !string.IsNullOrEmpty(mainInfo.CriteriaInfo))
            {
                int playLevel = API.StringHelper.IntParse(mainInfo.CriteriaInfo, 0);
                return API.Text.GetTaskString(Fromat, playLevel, taskData.CurrentProgress, taskData.TotalProgress);
            }
            return string.Empty;
        }

        public override void Destroy()
        {
            base.Destroy();
        }
    }
}
