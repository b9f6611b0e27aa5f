/*
 * Builds the criteria text for a treasure chest task count. Only the progress values are used,
 * passed as total, then current, to the "TaskTreasureDesc" format.
 */
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Xml.Serializer;
namespace Civilization.GameLogic.Task {
    /// <summary>
    /// 宝箱任务X次
    /// </summary>
    public class TaskSumtreasurereward :TaskTypeBase {
        private string Fromat = "TaskTreasureDesc";
        public TaskSumtreasurereward() {
            this.TaskCriteriaType = TaskCriteriaTypes.TASK_CRITERIA_SUMTREASUREREWARD_COUNT;
       
        }
        public override void Init() {
            
        }
        public override string ResolveCriteriaSingle(TaskData taskData ,TaskMainInfo mainInfo)
        {
            if (taskData != null && mainInfo != null)
            {
                // Empty string only for a null argument; the CriteriaInfo content has no effect.
                return API.Text.GetTaskString(this.Fromat, taskData.TotalProgress, taskData.CurrentProgress);
            }
            return string.Empty;
        }
        public override void Destroy()
        {
            base.Destroy();
        }
    }
}
