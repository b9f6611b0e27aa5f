/*
 * Builds the progress text for a guild nation task. CriteriaInfo is parsed as an int and turned
 * into a display name by GetNationName. The name goes before current and total progress in the
 * task text keyed by Fromat.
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
    public class TaskGuildNation : TaskTypeBase
    {
        private string Fromat = "TaskGuildNation";

        public TaskGuildNation() : base()
        {
            TaskCriteriaType = TaskCriteriaTypes.TASK_CRITERIA_TYPE_GUILD_NATION;
        }

        public override void Init()
        {

        }

        public override string ResolveCriteriaSingle(TaskData taskData, TaskMainInfo mainInfo)
        {
            // An empty CriteriaInfo or a null argument gives an empty string.
            if (taskData != null && mainInfo != null && !string.IsNullOrEmpty(mainInfo.CriteriaInfo))
            {
                // The number parsed here selects the "GuildState_" UI string used as the shown
                // name; 0 is passed as IntParse's default.
                int worldLevel = API.StringHelper.IntParse(mainInfo.CriteriaInfo, 0);
                return API.Text.GetTaskString(Fromat, GetNationName(worldLevel), taskData.CurrentProgress, taskData.TotalProgress);
            }

            return string.Empty;
        }

        /// <summary>
        /// Looks up the UI string whose key StringHelper.StringBuilder builds from "GuildState_"
        /// and the level. For level 2, the parts are "GuildState_" and 2.
        /// </summary>
        private string GetNationName(int level)
        {
            return API.Text.GetUIString(API.StringHelper.StringBuilder(new object[] { "GuildState_", level }));
        }

        public override void Destroy()
        {
            base.Destroy();
        }
    }
}
