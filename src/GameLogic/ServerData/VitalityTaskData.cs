/*
 * Holds the vitality task progress record, one VitalityTaskData per row with a task ID and how
 * many times it has been finished.
 */
using Civilization.Core.Net;
using Civilization.Core.Var;
using ClientNet;

namespace Civilization.GameLogic.ServerData
{
    public class VitalityTaskData
    {
        public VitalityTaskData()
        {
        }

        /// <summary>
        /// 任务ID
        /// </summary>
        public int ID { get; private set; }

        /// <summary>
        /// 完成次数
        /// </summary>
        public int FinishCount { get; private set; }

        public void SetData(VarStore varStore)
        {
            // The position is reset so the two shorts are always read from the start, ID first and
            // then FinishCount.
            varStore.Position = 0;

            ID = varStore.GetShort();
            FinishCount = varStore.GetShort();
        }
    }

    public class VitalityTaskRecord : Record<VitalityTaskData>
    {
        public VitalityTaskRecord() : base(Civilization.GameLogic.Define.RecordNameDefine.RECORDNAME_VITALITYTASK)
        {
        }

        protected override void ReadItemData(int row, VitalityTaskData item, VarStore varStore)
        {
            item.SetData(varStore);
        }
    }
}
