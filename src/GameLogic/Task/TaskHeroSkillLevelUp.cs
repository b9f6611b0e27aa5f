/*
 * Builds the progress text for a hero skill level-up task. CriteriaInfo is either "level", meaning
 * any hero, or "heroRef:level". The hero part becomes a display name and is placed with the level
 * string and progress in the task text keyed by Fromat.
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
    public class TaskHeroSkillLevelUp : TaskTypeBase
    {
        /// <summary>
        /// Key passed to API.Text.GetTaskString.
        /// </summary>
        private string Fromat = "TaskHeroSkillLevelUp";
        public TaskHeroSkillLevelUp() : base()
        {
            TaskCriteriaType = TaskCriteriaTypes.TASK_CRITERIA_TYPE_SKILL_LEVEL_UP;
        }

        public override void Init()
        {

        }


        public override string ResolveCriteriaSingle(TaskData taskData, TaskMainInfo mainInfo)
        {
            if (taskData != null && mainInfo != null && !string.IsNullOrEmpty(mainInfo.CriteriaInfo))
            {
                string criteriaInfo = mainInfo.CriteriaInfo;
                // Empty parts are dropped, so "Hero_7::3" counts as two parts. Three or more parts
                // leave name and level empty, and the method returns an empty string.
                var taskStr = API.StringHelper.Split(criteriaInfo, ':', StringSplitOptions.RemoveEmptyEntries);
                string name = string.Empty;
                string level = string.Empty;
                if (taskStr.Length == 1)
                {
                    // With one part, the name is the localized "Arbitrary" text and is shown
                    // as is, without the "Hero" replacement and name lookup below.
                    name = API.Text.GetTaskString("Arbitrary");
                    level = taskStr[0];
                }
                else if (taskStr.Length == 2)
                {
                    name = taskStr[0];
                    level = taskStr[1];
                }
                // Both pieces must be non-empty. The level stays a string and is not parsed.
                if (!string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(level))
                {
                    // For "Hero_7:3", the name key becomes "HeroSuit_1_7" and the level "3".
                    string shownName = taskStr.Length == 1 ? name : API.Text.GetNameString(name.Replace("Hero", "HeroSuit_1"));
                    return API.Text.GetTaskString(Fromat, shownName, level, taskData.CurrentProgress, taskData.TotalProgress);
                }
            }

            return string.Empty;
        }
    }

}
