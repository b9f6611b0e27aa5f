/*
 * Builds the progress text for a hero attribute task under the text key "TaskScrollDesc".
 * CriteriaInfo must hold exactly one non-empty part after splitting on ':'. That part is passed as
 * it is.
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
    public class TaskHeroProp : TaskTypeBase
    {
        /// <summary>
        /// Key passed to API.Text.GetTaskString; it differs from the class name.
        /// </summary>
        private string Fromat = "TaskScrollDesc";
        public TaskHeroProp() : base()
        {
            TaskCriteriaType = TaskCriteriaTypes.TASK_CRITERIA_HERO_PRO_ADD;
        }

        public override void Init()
        {

        }

        public override string ResolveCriteriaSingle(TaskData taskData, TaskMainInfo mainInfo)
        {
            if (taskData != null && mainInfo != null)
            {
                // Because empty entries are removed, "atk:" still counts as one part. "atk:def"
                // gives two parts and an empty result.
                string[] taskStr = API.StringHelper.Split(mainInfo.CriteriaInfo, ':', StringSplitOptions.RemoveEmptyEntries);
                if (taskStr.Length == 1)
                {
                    string heroProps = taskStr[0];
                    // Argument order is total progress, the CriteriaInfo part, then current
                    // progress.
                    return API.Text.GetTaskString(Fromat, taskData.TotalProgress, heroProps, taskData.CurrentProgress);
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
