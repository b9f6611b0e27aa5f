/*
 * Builds the criteria text for a task needing a count of heroes at a given skill level and star
 * rating, read from CriteriaInfo as "skillLevel:star". ResolveCriteriaSingle returns an empty
 * string when either argument is null or the criterion has other than two parts.
 */
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Xml.Serializer;
using System;
namespace Civilization.GameLogic.Task {
    /// <summary>
    /// 拥有X级Y星武将Z名
    /// </summary>
    public class TaskSkillLevel : TaskTypeBase {
        private string Fromat = "TaskSkillLevelDesc";
        public TaskSkillLevel() {
            this.TaskCriteriaType = TaskCriteriaTypes.TASK_CRITERIA_TYPE_SKILLLEVEL_AND_STARHERO;

        }
        public override void Init() {

        }  public override string ResolveCriteriaSingle(TaskData taskData, TaskMainInfo mainInfo)
        {
            if (taskData != null && mainInfo != null)
            {
                int starlevel = 0; int heroskilllevel = 0;
                string[] strarr = API.StringHelper.Split(mainInfo.CriteriaInfo, ':', StringSplitOptions.RemoveEmptyEntries);
                if (strarr.Length == 2)
                {
                    // The first token is the skill level and the second the star count; "5:3"
                    // gives skill level 5 and star 3.
                    heroskilllevel = strarr[0].IntParse();
                    starlevel = strarr[1].IntParse();
                    // Argument order differs from token order: total progress, star, skill level,
                    // then current progress.
                    return API.Text.GetTaskString(this.Fromat, taskData.TotalProgress, starlevel, heroskilllevel, taskData.CurrentProgress);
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
