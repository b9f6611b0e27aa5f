/*
 * Builds the criteria text for a silver top-up count task; CriteriaInfo is not read, and the
 * "TaskTopupDesc" format receives total progress, then current progress.
 */
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Xml.Serializer;
namespace Civilization.GameLogic.Task {
    /// <summary>
    /// 充值绑定银币X个
    /// </summary>
    public class TaskSliver :TaskTypeBase {
        private string Fromat = "TaskTopupDesc";
        public TaskSliver() {
            this.TaskCriteriaType = TaskCriteriaTypes.TASK_CRITERIA_PAY_SILVER_COUNT;
       
        }
        public override void Init() {
            
        }
        public override string ResolveCriteriaSingle(TaskData taskData ,TaskMainInfo mainInfo)
        {
            if (taskData != null && mainInfo != null) {
                // Only the progress values matter here, so any CriteriaInfo content, even an empty
                // one, gives the same text.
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
