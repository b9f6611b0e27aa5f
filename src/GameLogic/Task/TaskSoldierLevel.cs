/*
 * Builds the criteria text for a task needing a count of soldiers at a given level and star
 * rating, read from CriteriaInfo as "level:star". Parsing and argument order match TaskSkillLevel;
 * only the criteria type and format key differ.
 */
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Xml.Serializer;
using System;
namespace Civilization.GameLogic.Task {
    /// <summary>
    /// 拥有X级Y星士兵Z名
    /// </summary>
    public class TaskSoldierLevel :TaskTypeBase {
        private string Fromat = "TaskSoldierLevelDesc";
        public TaskSoldierLevel() {
            this.TaskCriteriaType = TaskCriteriaTypes.TASK_CRITERIA_TYPE_SOLDIERLEVEL_AND_STARHERO;
       
        }
        public override void Init() {
            
        }  public override string ResolveCriteriaSingle(TaskData taskData ,TaskMainInfo mainInfo)
        {
            if (taskData != null && mainInfo != null)
            {
                  int starlevel=0,heroskilllevel=0;
                  string[] strarr = API.StringHelper.Split(mainInfo.CriteriaInfo, ':', StringSplitOptions.RemoveEmptyEntries);
                  if(strarr.Length==2)
                  {
                      // "8:2" gives level 8 and star 2; any other token count yields an empty
                      // string.
                      heroskilllevel=strarr[0].IntParse();
                      starlevel=strarr[1].IntParse();
                      // Format arguments: total progress, star, level, current progress.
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
