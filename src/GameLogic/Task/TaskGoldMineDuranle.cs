/*
 * Builds the progress text for a gold mine durability task. CriteriaInfo is passed through
 * unchanged as the first argument, followed by current and total progress, to the task text keyed
 * by Fromat.
 */
using UnityEngine;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.GameLogic.Manager;
using Civilization.Logic;
using Civilization.Logic.InnerCity;
using Civilization.GameLogic.Delegate;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;
using Civilization.GameLogic.Scene.World;
using Civilization.Core.Var;
using Civilization.Core.Helpers;
using Civilization.Core.Timer;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Event;
using Civilization.Lanuch.Serializer;
namespace Civilization.GameLogic.Task
{
    public class TaskGoldMineDuranle : TaskTypeBase
    {
        /// <summary>
        /// Key passed to API.Text.GetTaskString.
        /// </summary>
        private string Fromat = "TaskGoldMineDuranle";
        public TaskGoldMineDuranle() : base()
        {
            TaskCriteriaType = TaskCriteriaTypes.TASK_CRITERIA_TYPE_GOLD_MINE_DURABLE;
        }

        public override void Init()
        {

        }

        public override string ResolveCriteriaSingle(TaskData taskData, TaskMainInfo mainInfo)
        {
            // Needs a non-empty CriteriaInfo; otherwise, or when either argument is null, the
            // result is empty. No parsing is done, so CriteriaInfo "500" appears as the text
            // "500".
            if (taskData != null && mainInfo != null && !string.IsNullOrEmpty(mainInfo.CriteriaInfo))
            {
                return API.Text.GetTaskString(Fromat, mainInfo.CriteriaInfo, taskData.CurrentProgress, taskData.TotalProgress);
            }

            return string.Empty;
        }
    }

}
