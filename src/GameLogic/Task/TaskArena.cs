/*
 * Builds the display text for arena-region tasks: the criteria string names one arena region,
 * which becomes a localized rank name formatted with the task's current and total progress.
 */
using Civilization.Core;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch.Helpers;
using UnityEngine;

namespace Civilization.GameLogic.Task
{
    public class TaskArena : TaskTypeBase
    {
        private string Fromat = "TaskArenaDesc";
        public TaskArena() : base()
        {
           TaskCriteriaType = TaskCriteriaTypes.TASK_CRITERIA_ARENA_REGION;
        }
        public override void Init()
        {
            
        }

        public override string ResolveCriteriaSingle(TaskData taskData, TaskMainInfo mainInfo)
        {
            if(taskData != null && mainInfo != null)
            {
                int region = 0;
                // CriteriaInfo must split on ':' into exactly one non-empty part. For example, "3"
                // gives region 3 and the UI key "UI_BattleArena_Rank_3", while "3:5" yields two
                // parts and an empty result.
                string[] regions = API.StringHelper.Split(mainInfo.CriteriaInfo, ':', System.StringSplitOptions.RemoveEmptyEntries);
                if (regions.Length == 1)
                {
                    region = API.StringHelper.IntParse(regions[0]);
                    string regionString = API.Text.GetUIString(API.StringHelper.StringBuilder("UI_BattleArena_Rank_", region));
                    return API.Text.GetTaskString(Fromat, regionString, taskData.CurrentProgress, taskData.TotalProgress);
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
