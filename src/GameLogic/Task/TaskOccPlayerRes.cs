/*
 * Formats the player-resource occupation criterion by putting the raw CriteriaInfo string ahead of
 * current and total progress in the "TaskOccPlayerRes" text. A null task or info returns an empty
 * string.
 */
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Xml.Serializer;
using UnityEngine;

namespace Civilization.GameLogic.Task
{
    public class TaskOccPlayerRes : TaskTypeBase
    {
       private string Fromat = "TaskOccPlayerRes";
        public TaskOccPlayerRes()
        {
            TaskCriteriaType = TaskCriteriaTypes.TASK_CRITERIA_TYPE_OCC_PLAYER_RES;
        }

        public override void Init() { }

        public override string ResolveCriteriaSingle(TaskData taskData, TaskMainInfo mainInfo)
        {
            if (taskData != null && mainInfo != null)
            {
                 // CriteriaInfo is passed as-is, so whatever the configuration holds appears
                 // verbatim in the first placeholder.
                 return API.Text.GetTaskString(Fromat,mainInfo.CriteriaInfo,taskData.CurrentProgress,taskData.TotalProgress);
            }

            return string.Empty;
        }
    }
}
