/*
 * Builds the progress text for a hero stage-up task. CriteriaInfo holds either "-1" or a hero
 * reference. The reference is turned into a display name and placed before current and total
 * progress in the task text keyed by Fromat.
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
    public class TaskHeroStageUp : TaskTypeBase
    {
        /// <summary>
        /// Key passed to API.Text.GetTaskString.
        /// </summary>
        private string Fromat = "TaskHeroStageUp";
        public TaskHeroStageUp() : base()
        {
            TaskCriteriaType = TaskCriteriaTypes.TASK_CRITERIA_TYPE_STAGE_UP;
        }

        public override void Init()
        {

        }

        public override string ResolveCriteriaSingle(TaskData taskData, TaskMainInfo mainInfo)
        {
            // An empty CriteriaInfo or a null argument gives an empty string.
            if (taskData != null && mainInfo != null && !string.IsNullOrEmpty(mainInfo.CriteriaInfo))
            {
                string criteriaInfo = mainInfo.CriteriaInfo;
                // Only the exact string "-1" is treated this way; "-01" or " -1" go through the
                // name lookup.
                if (criteriaInfo.Equals("-1"))//任意英雄
                {
                    // The localized "any hero" text replaces "-1" and is used as it is.
                    criteriaInfo = API.Text.GetTaskString("Arbitrary");
                }
                else
                {
                    // Replacing "Hero" with "HeroSuit_1" turns "Hero_7" into the name key
                    // "HeroSuit_1_7".
                    criteriaInfo = API.Text.GetNameString(criteriaInfo.Replace("Hero", "HeroSuit_1"));
                }
                return API.Text.GetTaskString(Fromat, criteriaInfo, taskData.CurrentProgress, taskData.TotalProgress);
            }

            return string.Empty;
        }
    }

}
