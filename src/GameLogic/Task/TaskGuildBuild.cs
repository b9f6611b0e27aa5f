/*
 * Builds the progress text for a guild build task from CriteriaInfo in the form "buildType:name".
 * The build type number is looked up in the DAllianceBuildSer XML data to get its display name.
 * That name goes into the task text keyed by Fromat, followed by the raw second part and the two
 * progress values.
 */
using System;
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
    public class TaskGuildBuild : TaskTypeBase
    {
        /// <summary>
        /// Key passed to API.Text.GetTaskString.
        /// </summary>
        private string Fromat = "TaskGuildBuild";
        public TaskGuildBuild() : base()
        {
            TaskCriteriaType = TaskCriteriaTypes.TASK_CRITERIA_TYPE_GUILD_BUILD;
        }

        public override void Init()
        {

        }

        public override string ResolveCriteriaSingle(TaskData taskData, TaskMainInfo mainInfo)
        {
            if (taskData != null && mainInfo != null)
            {
                string resName = string.Empty;
                int buildType = 0;
                // Empty parts are dropped, so "3::Wood" still gives two parts. Any other count
                // leaves buildType at 0 and resName empty, but the text is still built from them.
                var taskStr = API.StringHelper.Split(mainInfo.CriteriaInfo, ':', StringSplitOptions.RemoveEmptyEntries);
                if (taskStr.Length == 2)
                {
                    buildType = API.StringHelper.IntParse(taskStr[0], 0);
                    resName = taskStr[1];
                }

                // Argument order is build name, resName, current progress, total progress.
                return API.Text.GetTaskString(Fromat, GetBuildType(buildType), resName, taskData.CurrentProgress, taskData.TotalProgress);
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns the Name of the DAllianceBuildInfo for the given type. Returns an empty string
        /// when the serializer or the entry is missing.
        /// </summary>
        private string GetBuildType(int mbuildType)
        {
            var nxmlSer = API.Serial.GetXmlSerializer<DAllianceBuildSer>();
            if (nxmlSer != null)
            {
                DAllianceBuildInfo data = nxmlSer.GetByType(mbuildType);
                if (data != null)
                {
                    return data.Name;
                }
            }
            return string.Empty;
        }

        public override void Destroy()
        {
            base.Destroy();
        }
    }
}
