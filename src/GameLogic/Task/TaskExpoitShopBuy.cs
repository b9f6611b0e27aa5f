using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Xml.Serializer;

namespace Civilization.GameLogic.Task
{
    /// <summary>
    /// Objective for buying in the exploit shop.
    /// </summary>
    public class TaskExpoitShopBuy : TaskTypeBase
    {
        private string Fromat = "TaskExpoitShopBuy";
        public TaskExpoitShopBuy()
        {
            TaskCriteriaType = TaskCriteriaTypes.TASK_CRITERIA_TYPE_EXPLOIT_SHOP_BUY;
        }

        public override void Init() { }

        public override string ResolveCriteriaSingle(TaskData taskData, TaskMainInfo mainInfo)
        {
            if (taskData != null && mainInfo != null)
            {
                return API.Text.GetTaskString(Fromat, taskData.CurrentProgress, taskData.TotalProgress);
            }
            return string.Empty;
        }
    }
}
