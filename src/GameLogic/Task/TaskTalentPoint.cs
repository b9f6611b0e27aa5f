/*
 * Builds the criteria text for a talent point task and turns off location for it. The whole
 * CriteriaInfo is parsed as one number, without splitting, and passed with the progress values to
 * the "TaskTalentPoint" format.
 */
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Logic.InnerCity;
using UnityEngine;
namespace Civilization.GameLogic.Task {
    /// <summary>
    /// 天赋点任务
    /// </summary>
    public class TaskTalentPoint : TaskTypeBase {
        private string Format = "TaskTalentPoint";
        public TaskTalentPoint() {
            TaskCriteriaType = TaskCriteriaTypes.TASK_CRITERIA_TYPE_TALENT_POINT;
        }
        public override void Init() {
            
        }
        public override string ResolveCriteriaSingle(TaskData taskData, TaskMainInfo mainInfo) {
            if (taskData != null && mainInfo!=null) {
                // Unlike the split-based tasks, the whole string goes to IntParse; for example,
                // "30" gives 30.
                int totle = API.StringHelper.IntParse(mainInfo.CriteriaInfo);
                // Format arguments: parsed number, current progress, total progress.
                return API.Text.GetTaskString(this.Format,totle,taskData.CurrentProgress,taskData.TotalProgress);
            }
            return string.Empty;
        }
        /// <summary>
        /// 定位任务
        /// </summary>
        /// <param name="mainInfo"></param>
        /// <returns></returns>
        public override bool LocationTask(TaskMainInfo mainInfo) {
            // Always false, so the base GoTo and panel-opening behaviour never runs for this task.
            return false;
        }
        public override void Destroy() {
            base.Destroy();
        }
    }
}
