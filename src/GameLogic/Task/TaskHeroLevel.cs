/*
 * Builds the progress text for a hero level task from CriteriaInfo in the form "heroRef:level".
 * With an empty hero part, it uses the Fromat1 text, which takes only the level and the progress
 * values. Otherwise it uses Fromat with the hero's display name in front.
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
    public class TaskHeroLevel : TaskTypeBase
    {
        /// <summary>
        /// Text key used when CriteriaInfo names no hero.
        /// </summary>
        private string Fromat1 = "TaskHeroLevel1";
        private string Fromat = "TaskHeroLevel";
        public TaskHeroLevel() : base()
        {
            TaskCriteriaType = TaskCriteriaTypes.TASK_CRITERIA_TYPE_HERO_LEVEL;
        }

        public override void Init()
        {

        }

        public override string ResolveCriteriaSingle(TaskData taskData, TaskMainInfo mainInfo)
        {
            if (taskData != null && mainInfo != null && !string.IsNullOrEmpty(mainInfo.CriteriaInfo))
            {
                // Empty parts are kept here, so ":5" gives "" and "5" and lands in the Fromat1
                // branch. Any count other than two returns an empty string.
                string[] taskStr = API.StringHelper.Split(mainInfo.CriteriaInfo, ':', StringSplitOptions.None);
                if (taskStr.Length == 2)
                {
                    string heroSuitRef = taskStr[0];
                    // The level is parsed with 0 as IntParse's default argument.
                    int level = API.StringHelper.IntParse(taskStr[1], 0);
                    if (string.IsNullOrEmpty(heroSuitRef))
                    {
                        return API.Text.GetTaskString(Fromat1, level, taskData.CurrentProgress, taskData.TotalProgress);
                    }
                    else
                    {
                        // The hero reference becomes a name key by replacing "Hero" with
                        // "HeroSuit_1", so "Hero_7" turns into "HeroSuit_1_7" before
                        // GetNameString.
                        return API.Text.GetTaskString(Fromat, API.Text.GetNameString(heroSuitRef.Replace("Hero", "HeroSuit_1")), level, taskData.CurrentProgress, taskData.TotalProgress);
                    }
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
