/*
 * Builds the progress text for a task that asks for a formation filled with heroes. The
 * formation's display name is a UI string whose key StringHelper.StringBuilder builds from
 * "FormationName" and CriteriaInfo. That name goes before current and total progress in the task
 * text keyed by Fromat.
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
    public class TaskFormationFullHero : TaskTypeBase
    {
        /// <summary>
        /// Key passed to API.Text.GetTaskString.
        /// </summary>
        private string Fromat = "TaskFormationFullHero";
        public TaskFormationFullHero() : base()
        {
            TaskCriteriaType = TaskCriteriaTypes.TASK_CRITERIA_TYPE_FULL_HERO;
        }

        public override void Init()
        {

        }
        public override string ResolveCriteriaSingle(TaskData taskData, TaskMainInfo mainInfo)
        {
            // An empty CriteriaInfo returns an empty string, since no formation key could be
            // built.
            if (taskData != null && mainInfo != null && !string.IsNullOrEmpty(mainInfo.CriteriaInfo))
            {
                // For CriteriaInfo "2", the key is built from the parts "FormationName" and "2".
                string name = API.Text.GetUIString(API.StringHelper.StringBuilder(new object[] { "FormationName", mainInfo.CriteriaInfo }));
                return API.Text.GetTaskString(Fromat, name, taskData.CurrentProgress, taskData.TotalProgress);
            }

            return string.Empty;
        }
    }

}
