/*
 * Builds the criteria text for a talent task whose CriteriaInfo holds a single level value. Any
 * other token count, or a null argument, gives an empty string.
 */
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Xml.Serializer;
using System;
namespace Civilization.GameLogic.Task {
   public class TaskTalent :TaskTypeBase {
        private string Fromat = "TaskTalentDesc";
        public TaskTalent() {
            this.TaskCriteriaType = TaskCriteriaTypes.TASK_CRITERIA_TALENT;
        }
        public override void Init() {
            
        }
        public override string ResolveCriteriaSingle(TaskData taskData ,TaskMainInfo mainInfo)
        {
            if (taskData != null && mainInfo != null)
            {
                int lv = 0;
                string[] strarr = API.StringHelper.Split(mainInfo.CriteriaInfo, ':', StringSplitOptions.RemoveEmptyEntries);
                if (strarr.Length == 1)
                {
                    // For "10", lv is 10; format arguments are total progress, lv, then current
                    // progress.
                    lv= strarr[0].IntParse();
                    return API.Text.GetTaskString(this.Fromat, taskData.TotalProgress, lv, taskData.CurrentProgress);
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
