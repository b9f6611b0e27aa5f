/*
 * Task type for unlocking a soldier upgrade: it turns a "hero:soldier" criteria string into
 * localized text naming the hero and the soldier upgrade, together with the server progress.
 */
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Xml.Serializer;

namespace Civilization.GameLogic.Task
{
    /// <summary>
    /// 解锁士兵类型的任务
    /// </summary>
    public class TaskUnLockSoldier : TaskTypeBase
    {
        string Fromat = "TaskUnLockSoldier";
        public TaskUnLockSoldier()
        {
            TaskCriteriaType = TaskCriteriaTypes.TASK_CRITERIA_TYPE_UNLOCK_SOLDIER;
        }
        public override void Init()
        {
        }
        public override string ResolveCriteriaSingle(TaskData taskData, TaskMainInfo mainInfo)
        {
            if (taskData!=null&&mainInfo!=null&&!string.IsNullOrEmpty(mainInfo.CriteriaInfo))
            {
                string[] result = API.StringHelper.Split(mainInfo.CriteriaInfo, new char[]
                {
                    ':'
                }, System.StringSplitOptions.RemoveEmptyEntries);
                if (result.Length == 2)
                {
                    var heroName=result[0];
                    var soldierName=GameLogic.API.StringHelper.StringBuilder("SoldierUpgrade",result[1]);
                    // Every "Hero" in the first field becomes "HeroSuit_1" before the name lookup,
                    // and the soldier key is built from "SoldierUpgrade" and the second field. Any
                    // other field count gives an empty string.
                    return API.Text.GetTaskString(Fromat,API.Text.GetNameString(heroName.Replace("Hero","HeroSuit_1")),API.Text.GetNameString(soldierName),taskData.CurrentProgress,taskData.TotalProgress);
                }
            }
            return string.Empty;
        }
    }
}
