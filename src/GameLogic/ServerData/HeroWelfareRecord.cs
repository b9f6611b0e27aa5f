/*
 * Reads the hero welfare record into HeroWelfareData rows, each holding a task id, its progress
 * and its state. GetHeroWelfareDataByID finds the current row for one task.
 */
using Civilization.Core.Net;
using Civilization.Core.Var;

namespace Civilization.GameLogic.ServerData
{
    /// <summary>
    /// One hero welfare task of "herow_type_count_rec": the task, its progress and its state.
    /// </summary>
    public class HeroWelfareData
    {
        public int TaskID { get; private set; }
        public int Progress { get; private set; }
        public HeroWelfareState mHeroWelfareState { get; private set; }

        public void SetData(VarStore varStore)
        {
            varStore.Position = 0;
            TaskID = varStore.GetInt();
            Progress = varStore.GetInt();
            // The third column is cast to HeroWelfareState without a range check, so an unknown
            // number stays as an unnamed enum value.
            mHeroWelfareState = (HeroWelfareState)varStore.GetInt();
        }
    }

    public class HeroWelfareRecord : Record<HeroWelfareData>
    {
        public HeroWelfareRecord() : base(Civilization.GameLogic.Define.RecordNameDefine.HEROW_TYPE_COUNT_REC)
        {
        }

        protected override void ReadItemData(int row, HeroWelfareData item, VarStore varStore)
        {
            item.SetData(varStore);
        }

        /// <summary>
        /// The row of the task, or null.
        /// </summary>
        public HeroWelfareData GetHeroWelfareDataByID(int taskID)
        {
            // This is a linear scan over the current rows. Null rows are skipped, and the first
            // row with a matching TaskID wins.
            for (int i = 0; i < Data.Count; i++)
            {
                if (Data[i] != null && Data[i].TaskID == taskID)
                {
                    return Data[i];
                }
            }
            return null;
        }
    }
}
