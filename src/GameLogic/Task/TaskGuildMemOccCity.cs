/*
 * Supplies the progress text for a task about guild members occupying cities, and turns off
 * location for it. CriteriaInfo is parsed as an int named worldLevel. That value goes before
 * current and total progress in the task text keyed by Format.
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
    public class TaskGuildMemOccCity : TaskTypeBase
    {
        /// <summary>
        /// Key passed to API.Text.GetTaskString.
        /// </summary>
        private string Format = "TaskGuildMemOccCity";

        public TaskGuildMemOccCity() : base()
        {
            TaskCriteriaType = TaskCriteriaTypes.TASK_CRITERIA_TYPE_GUILD_MEM_OCC_CITY;
        }

        public override void Init()
        {

        }

        public override string ResolveCriteriaSingle(TaskData taskData, TaskMainInfo mainInfo)
        {
            // This check does not require a non-empty CriteriaInfo. An empty one still goes to
            // IntParse, with 0 as the default argument.
            if (taskData != null && mainInfo != null)
            {
                int worldLevel = API.StringHelper.IntParse(mainInfo.CriteriaInfo, 0);
                return API.Text.GetTaskString(Format, worldLevel, taskData.CurrentProgress, taskData.TotalProgress);
            }

            return string.Empty;
        }

        /// <summary>
        /// Always returns false, so this task offers no jump to a location.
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
