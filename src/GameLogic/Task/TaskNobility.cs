/*
 * Builds the progress text for a nobility task. CriteriaInfo is parsed as the required level and
 * mapped by GetNobilityName to a UI string. That string goes before current and total progress in
 * the task text keyed by Fromat.
 */
using UnityEngine;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.GameLogic.Manager;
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
    public class TaskNobility : TaskTypeBase
    {
        private string Fromat = "TaskNobility";
        public TaskNobility() : base()
        {
            TaskCriteriaType = TaskCriteriaTypes.TASK_CRITERIA_TYPE_NOBILITY;
        }


        public override void Init()
        {

        }

        public override string ResolveCriteriaSingle(TaskData taskData, TaskMainInfo mainInfo)
        {
            // An empty CriteriaInfo or a null argument yields an empty string before any parsing.
            if (taskData != null && mainInfo != null && !string.IsNullOrEmpty(mainInfo.CriteriaInfo))
            {
                // Parsed with 0 as IntParse's default argument.
                int level = API.StringHelper.IntParse(mainInfo.CriteriaInfo, 0);
                return API.Text.GetTaskString(Fromat, GetNobilityName(level), taskData.CurrentProgress, taskData.TotalProgress);
            }

            return string.Empty;
        }


        /// <summary>
        /// The UI string key is built by StringHelper.StringBuilder from "NobilityName_" and the
        /// level. Level 4 uses the parts "NobilityName_" and 4.
        /// </summary>
        private string GetNobilityName(int level)
        {
            return API.Text.GetUIString(API.StringHelper.StringBuilder(new object[] { "NobilityName_", level }));
        }

        public override void Destroy()
        {
            base.Destroy();
        }
    }

}
