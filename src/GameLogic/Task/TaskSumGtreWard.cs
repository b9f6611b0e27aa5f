/*
 * Builds the criteria text for a task counting random treasure chest reward claims. CriteriaInfo
 * is ignored, and the format gets total progress, then current progress.
 */
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Xml.Serializer;
namespace Civilization.GameLogic.Task {
    /// <summary>
    /// 领取X次随机宝箱奖励
    /// </summary>
    public class TaskSumGtreWard :TaskTypeBase {
        private string Fromat = "TaskSumGtreWardDesc";
        public TaskSumGtreWard() {
            this.TaskCriteriaType = TaskCriteriaTypes.TASK_CRITERIA_SUMGTREWARDCOUNT_COUNT;
       
        }
        public override void Init() {
            
        }
        public override string ResolveCriteriaSingle(TaskData taskData ,TaskMainInfo mainInfo)
        {
            if (taskData != null && mainInfo != null)
            {
                // Returns an empty string only when either argument is null; the CriteriaInfo
                // content has no effect.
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
