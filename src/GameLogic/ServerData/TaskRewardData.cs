/*
 * Turns each row of the task reward record into a TaskRewardData object, which holds only the task
 * ID from the row's first column.
 */
using Civilization.Core;
using Civilization.Core.Net;
using Civilization.Core.Var;

namespace Civilization.GameLogic.ServerData
{
    public class TaskRewardData
    {
        public int TaskID { get; private set; }

        public void SetData(VarStore varStore)
        {
            // Rewinding to 0 makes TaskID come from the first column even if the store was read
            // before.
            varStore.Position = 0;
            TaskID = varStore.GetInt();
        }
    }

    public class TaskRewardRecord : Record<TaskRewardData>
    {
        public TaskRewardRecord()
            : base(Civilization.GameLogic.Define.RecordNameDefine.RECORDNAME_TASKREWARDRECORD)
        {
        }

        protected override void ReadItemData(int row, TaskRewardData item, VarStore varStore)
        {
            item.SetData(varStore);
        }
    }
}
