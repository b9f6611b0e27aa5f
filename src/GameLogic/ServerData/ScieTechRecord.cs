/*
 * Defines three small record types that read science-tech rows. Two of them hold a single tech ID
 * each, and the invest type holds a task ID, a deadline timestamp, a level and a validity flag.
 * Each record's ReadItemData passes the row to its item's SetData, which rewinds the store and
 * reads the columns in order.
 */
using Civilization.Core.Net;
using Civilization.Core.Var;

namespace Civilization.GameLogic.ServerData
{
    /// <summary>
    /// 科技任务选择记录
    /// </summary>
    public class ScieTechChooseData
    {
        public ScieTechChooseData()
        {
        }

        public int ScieTechID { get; private set; }

        public void SetData(VarStore varStore)
        {
            // A null or empty store is ignored, which leaves ScieTechID at 0.
            if (varStore != null && varStore.GetCount() > 0)
            {
                varStore.Position = 0;
                ScieTechID = varStore.GetInt();
            }
        }
    }

    public class ScieTechChooseRecord : Record<ScieTechChooseData>
    {
        public ScieTechChooseRecord() : base(Civilization.GameLogic.Define.RecordNameDefine.RECORDNAME_SCIETECHINVESTREC)
        {
        }

        protected override void ReadItemData(int row, ScieTechChooseData item, VarStore varStore)
        {
            item.SetData(varStore);
        }
    }

    public class ScieTechFinishData
    {
        public ScieTechFinishData()
        {
        }

        public int ScieTechID { get; private set; }

        public void SetData(VarStore varStore)
        {
            // Uses the same guard and single-int read as ScieTechChooseData.SetData.
            if (varStore != null && varStore.GetCount() > 0)
            {
                varStore.Position = 0;
                ScieTechID = varStore.GetInt();
            }
        }
    }

    public class ScieTechFinishRecord : Record<ScieTechFinishData>
    {
        public ScieTechFinishRecord() : base(Civilization.GameLogic.Define.RecordNameDefine.RECORDNAME_SCIETECHINVESTREC)
        {
        }

        protected override void ReadItemData(int row, ScieTechFinishData item, VarStore varStore)
        {
            item.SetData(varStore);
        }
    }

    public class ScieTechInvestData
    {
        public ScieTechInvestData()
        {
        }

        /// <summary>
        /// 任务ID
        /// </summary>
        public int InvestID { get; private set; }

        /// <summary>
        /// 次日凌晨时间戳
        /// </summary>
        public long InvestDieLine { get; private set; }

        /// <summary>
        /// 任务等级
        /// </summary>
        public int InvestLevel { get; private set; }

        public bool valid { get; private set; }

        public void SetData(VarStore varStore)
        {
            // Reads an int, a 64-bit value and two more ints from column 0 on; a null or empty
            // store leaves every property at its default, with valid false.
            if (varStore != null && varStore.GetCount() > 0)
            {
                varStore.Position = 0;
                InvestID = varStore.GetInt();
                InvestDieLine = varStore.GetInt64();
                InvestLevel = varStore.GetInt();
                // valid is true only for exactly 1, so 0, 2 or -1 all read as false.
                valid = varStore.GetInt() == 1;
            }
        }
    }

    public class ScieTechInvestRecord : Record<ScieTechInvestData>
    {
        public ScieTechInvestRecord() : base(Civilization.GameLogic.Define.RecordNameDefine.RECORDNAME_SCIETECHINVESTREC)
        {
        }

        protected override void ReadItemData(int row, ScieTechInvestData item, VarStore varStore)
        {
            item.SetData(varStore);
        }
    }
}
