/*
 * Builds the progress text for a task that counts heroes. Only the progress values of taskData are
 * used; CriteriaInfo is not read.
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
    public class TaskHeroCount : TaskTypeBase
    {
        /// <summary>
        /// Key passed to API.Text.GetTaskString.
        /// </summary>
        private string Fromat = "TaskHeroCount";
        public TaskHeroCount() : base()
        {
            TaskCriteriaType = TaskCriteriaTypes.TASK_CRITERIA_TYPE_HERO_COUNT;
        }

        public override void Init()
        {

        }
        public override string ResolveCriteriaSingle(TaskData taskData, TaskMainInfo mainInfo)
        {
            if (taskData != null && mainInfo != null)
            {
                // TotalProgress is passed twice: first on its own, then as the last argument. With
                // 3 of 5 done, the arguments are 5, 3, 5.
                return API.Text.GetTaskString(Fromat, taskData.TotalProgress, taskData.CurrentProgress, taskData.TotalProgress);
            }

            return string.Empty;
        }
    }
}
