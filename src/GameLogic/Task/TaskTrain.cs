/*
 * Builds the criteria text for a soldier training task from only the current and total progress,
 * in that order, using the "TaskTrain" format.
 */
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Xml.Serializer;
namespace Civilization.GameLogic.Task {
    /// <summary>
    /// 编练新的士兵
    /// </summary>
    public class TaskTrain :TaskTypeBase {
        private string Fromat = "TaskTrain";
        public TaskTrain() {
            this.TaskCriteriaType = TaskCriteriaTypes.TASK_CRITERIA_TRAIN;
        }
        public override void Init() {
            
        }
        public override string ResolveCriteriaSingle(TaskData taskData ,TaskMainInfo mainInfo)
        {
            if (taskData != null && mainInfo != null) {
                // Empty string only when either argument is null.
                return API.Text.GetTaskString(this.Fromat, taskData.CurrentProgress, taskData.TotalProgress);
            }
            return string.Empty;
        }
        public override void Destroy()
        {
            base.Destroy();
        }
    }
}
