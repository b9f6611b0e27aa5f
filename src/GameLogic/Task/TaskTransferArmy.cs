/*
 * Builds the criteria text for a troop transfer task from current and total progress, and turns
 * off location for it. LocationTask always returns false, so the base GoTo and panel-opening
 * behaviour is skipped.
 */
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Xml.Serializer;
namespace Civilization.GameLogic.Task {
    /// <summary>
    /// 转移士兵在自己的城市或者村间转移
    /// </summary>
    public class TaskTransferArmy :TaskTypeBase {
        private string Format = "TaskTransferArmy";
        public TaskTransferArmy() {
            this.TaskCriteriaType = TaskCriteriaTypes.TASK_CRITERIA_TYPE_TRANSFER_ARMY;
        }
        public override void Init() {
            
        }
        public override string ResolveCriteriaSingle(TaskData taskData ,TaskMainInfo mainInfo)
        {
            if (taskData != null && mainInfo != null)
            {
                // CriteriaInfo is not read; a null argument gives an empty string instead.
                return API.Text.GetTaskString(this.Format, taskData.CurrentProgress, taskData.TotalProgress);
            }
            return string.Empty;
        }
        /// <summary>
        /// 定位任务
        /// </summary>
        /// <param name="mainInfo"></param>
        /// <returns></returns>
        public override bool LocationTask(TaskMainInfo mainInfo) {
            // Overrides the base so nothing is opened or navigated to.
            return false;
        }
        public override void Destroy()
        {
            base.Destroy();
        }
    }
}
