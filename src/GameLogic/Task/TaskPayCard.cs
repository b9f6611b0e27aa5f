/*
 * Describes a card-purchase criterion. CriteriaInfo holds one number, which selects a UI string
 * naming the card. That name plus the progress fills the "TaskPayCardDesc" task text.
 */
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Xml.Serializer;
using UnityEngine;

namespace Civilization.GameLogic.Task
{
    public class TaskPayCard : TaskTypeBase
    {
        private string Fromat = "TaskPayCardDesc";
        public TaskPayCard()
        {
            TaskCriteriaType = TaskCriteriaTypes.TASK_CRITERIA_PAY_CARD;
        }

        public override void Init() { }

        public override string ResolveCriteriaSingle(TaskData taskData, TaskMainInfo mainInfo)
        {
            if (taskData != null && mainInfo != null)
            {
                int iDiamonNum = 0;
                string[] Values = API.StringHelper.Split(mainInfo.CriteriaInfo, ':', System.StringSplitOptions.RemoveEmptyEntries);
                string strDes = string.Empty;
                // Exactly one piece is required; otherwise an empty string is returned. For "30",
                // the name comes from the UI key that StringBuilder makes from "TaskPayCard" and
                // 30.
                if (Values.Length == 1)
                {
                    iDiamonNum = API.StringHelper.IntParse(Values[0], 0);
                    string name = API.Text.GetUIString(API.StringHelper.StringBuilder("TaskPayCard", iDiamonNum));
                    return API.Text.GetTaskString(Fromat, name, taskData.CurrentProgress, taskData.TotalProgress);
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
