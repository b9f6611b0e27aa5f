/*
 * Supplies the search criterion text by filling the "TaskSearch" task string with current, then
 * total progress. The constructor sets the matching criteria type, and null input gives an empty
 * string.
 */
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Xml.Serializer;
using UnityEngine;

namespace Civilization.GameLogic.Task
{
    public class TaskSearch : TaskTypeBase
    {
        private string Fromat = "TaskSearch";
        public TaskSearch()
        {
            TaskCriteriaType = TaskCriteriaTypes.TASK_CRITERIA_SEARCH;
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

        public override void Destroy()
        {
            base.Destroy();
        }
    }
}
