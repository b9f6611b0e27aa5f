/*
 * Formats the player-city occupation criterion as task text by passing current and total progress
 * into the "TaskOccPlayerCity" entry. The constructor sets the criteria type that identifies this
 * handler, and a null task or info yields an empty string.
 */
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Xml.Serializer;
using UnityEngine;

namespace Civilization.GameLogic.Task
{
    public class TaskOccPlayerCity : TaskTypeBase
    {
       private string Fromat = "TaskOccPlayerCity";
        public TaskOccPlayerCity()
        {
            TaskCriteriaType = TaskCriteriaTypes.TASK_CRITERIA_TYPE_OCC_PLAYER_CITY;
        }

        public override void Init() { }
        public override string ResolveCriteriaSingle(TaskData taskData, TaskMainInfo mainInfo)
        {
            if (taskData != null && mainInfo != null)
            {
                return API.Text.GetTaskString(Fromat,taskData.CurrentProgress,taskData.TotalProgress);
            }
            return string.Empty;
        }
    }
}
