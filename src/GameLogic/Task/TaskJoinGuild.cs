using UnityEngine;
using Civilization.GameLogic.ServerData;
using MiscUtil.Collections;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.Component.Behaviour;
using Civilization.Logic;
using Civilization.Logic.InnerCity;
using Civilization.GameLogic.Delegate;
using Civilization.Logic.GameModule.CopyMap;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;
using Civilization.GameLogic.Scene.World;
using Civilization.Core.Var;
using Civilization.GameLogic.Component.Path.Algorithm;
using Civilization.Core.Helpers;
using Civilization.Core.Timer;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Event;
using Civilization.Lanuch.Serializer;
using Civilization.Logic.MainCity;
using Civilization.Logic.GameModule.Scene.WorldMap;

namespace Civilization.GameLogic.Task
{
    /// <summary>
    /// Describes joining a guild as current/total progress.
    /// </summary>
    public class TaskJoinGuild : TaskTypeBase
    {
        private string Fromat = "TaskJoinGuild";

        public TaskJoinGuild() : base()
        {
            TaskCriteriaType = TaskCriteriaTypes.TASK_CRITERIA_TYPE_JOIN_GUILD;
        }

        public override void Init()
        {

        }

        public override string ResolveCriteriaSingle(TaskData taskData, TaskMainInfo mainInfo)
        {
            if (taskData != null && mainInfo != null)
            {
                // The format receives current then total progress.
                return API.Text.GetTaskString(Fromat, taskData.CurrentProgress, taskData.TotalProgress);
            }

            return string.Empty;
        }

        public override void Destroy()
        {
            base.Destroy();
        }
    }
}
