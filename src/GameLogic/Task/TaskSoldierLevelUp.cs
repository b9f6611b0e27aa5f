/*
 * Builds the criteria text for a level-up task whose CriteriaInfo is either "level" or
 * "heroKey:level". A single token means any hero qualifies, so the "Arbitrary" task text stands in
 * for the hero name. Two tokens give a hero key that is turned into a display name. The name,
 * level and progress values then fill the "TaskSoldierLevelUp" format.
 */
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Xml.Serializer;
using System;
namespace Civilization.GameLogic.Task {
    /// <summary>
    /// 将武将Y升级到X级
    /// </summary>
    public class TaskSoldierLevelUp : TaskTypeBase {
        private string Fromat = "TaskSoldierLevelUp";
     
        public TaskSoldierLevelUp() {
            this.TaskCriteriaType = TaskCriteriaTypes.TASK_CRITERIA_TYPE_SOLDIER_LEVEL_UP;

        }
        public override void Init() {

        }
        public override string ResolveCriteriaSingle(TaskData taskData, TaskMainInfo mainInfo)
        {
            // A null or empty CriteriaInfo is rejected before splitting, giving an empty string.
            if (taskData != null && mainInfo!=null && !string.IsNullOrEmpty(mainInfo.CriteriaInfo)) {

                string s = mainInfo.CriteriaInfo;
              string[] strarr= API.StringHelper.Split(s, ':', StringSplitOptions.RemoveEmptyEntries);
              string HeroName =string.Empty ,LV=string.Empty;
              // With one token, e.g. "20", the level is "20" and the hero text is the "Arbitrary"
              // string.
              if (strarr.Length == 1)
              {
                  HeroName = API.Text.GetTaskString("Arbitrary");
                  LV = strarr[0];
              }
              else if (strarr.Length==2)
              {
                  HeroName = strarr[0];
                  LV = strarr[1];
              }
                  // Three or more tokens leave both values empty, so this check fails and an empty
                  // string is returned; it also fails if the "Arbitrary" text comes back empty.
                  if(!string.IsNullOrEmpty(HeroName)  && !string.IsNullOrEmpty(LV))
                  {
                      // Replaces "Hero" with "HeroSuit_1" in a hero key before lookup; the
                      // "Arbitrary" text is shown as it is.
                      if (strarr.Length == 2)
                          HeroName = API.Text.GetNameString(HeroName.Replace("Hero","HeroSuit_1"));
                      // For "Hero12:30" the looked-up key is "HeroSuit_112" and the level is "30";
                      // LV is passed as the raw token, not parsed.
                      return API.Text.GetTaskString(this.Fromat, HeroName, LV, taskData.CurrentProgress, taskData.TotalProgress);
                  }
            }
          
            return string.Empty;
        }
    }
}
