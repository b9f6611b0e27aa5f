/*
 * Turns each row of the task record into a TaskData object: the Record base class, bound to the
 * task record name, hands each row's VarStore to ReadItemData, which passes it to
 * TaskData.SetData. SetData reads the columns one after another, so the order of its Get calls
 * must match the server's column order.
 */
using Civilization.Core;
using Civilization.Core.Net;
using Civilization.Core.Var;
using Civilization.GameLogic.Task;
using UnityEngine;

namespace Civilization.GameLogic.ServerData
{
    public class TaskData
    {
        public int TaskID { get; private set; }
        public TaskTypes TaskType { get; private set; }
        public TaskStatusTypes TaskState { get; private set; }
        public string CurrentProgress { get; private set; }
        public string TotalProgress { get; private set; }
        public long ReceiveTaskTime { get; private set; }
        public bool AutoSubmit { get; private set; }
        public string Source { get; private set; }

        public void SetData(VarStore varStore)
        {
            // Rewinding to 0 starts every read at the first column, even if this VarStore was read
            // before.
            varStore.Position = 0;
            TaskID = varStore.GetInt();
            TaskType = (TaskTypes)varStore.GetInt();
            TaskState = (TaskStatusTypes)varStore.GetInt();
            CurrentProgress = varStore.GetString();
            TotalProgress = varStore.GetString();
            // This column is read as a 64-bit integer, unlike the int columns around it.
            ReceiveTaskTime = varStore.GetInt64();
            // Only a stored value of exactly 1 gives true; 0, 2 or -1 all give false.
            AutoSubmit = varStore.GetInt() == 1;
            Source = varStore.GetString();
        }
    }

    public class TaskRecord : Record<TaskData>
    {
        public TaskRecord()
            : base(Civilization.GameLogic.Define.RecordNameDefine.RECORDNAME_TASKRECORD)
        {
        }

        protected override void ReadItemData(int row, TaskData item, VarStore varStore)
        {
            item.SetData(varStore);
        }
    }
}
