/*
 * Builds the localized progress line for the gold-mine occupation criterion. The constructor tags
 * the instance with its criteria type, and ResolveCriteriaSingle fills the "TaskOccGoldMine" task
 * text with current and total progress. An empty string comes back when either argument is null.
 */
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Xml.Serializer;
using UnityEngine;

namespace Civilization.GameLogic.Task
{
    public class TaskOccGoldMine : TaskTypeBase
    {
        private string Format = "TaskOccGoldMine";

        public TaskOccGoldMine()
        {
            TaskCriteriaType = TaskCriteriaTypes.TASK_CRITERIA_TYPE_OCC_GOLD_MINE;
        }

        public override void Init()
        {
        }

        public override string ResolveCriteriaSingle(TaskData taskData, TaskMainInfo mainInfo)
        {
            if (taskData != null && mainInfo != null)
            {
                // Arguments go in current-then-total order to match the placeholders of this task
                // text.
                return API.Text.GetTaskString(Format, taskData.CurrentProgress, taskData.TotalProgress);
            }
            return string.Empty;
        }

        /// <summary>
        /// 不需要定位
        /// </summary>
        public override bool LocationTask(TaskMainInfo mainInfo)
        {
            return false;
        }

        public override void Destroy()
        {
            base.Destroy();
        }
    }
}
