/*
 * Holds the taxation income record, one TaxationData per row carrying a single integer amount read
 * from the row's VarStore by TaxationGetRecord.ReadItemData.
 */
using Civilization.Core.Net;
using Civilization.Core.Var;
using ClientNet;

namespace Civilization.GameLogic.ServerData
{
    public class TaxationData
    {
        public TaxationData()
        {
        }

        public int TaxationNum { get; private set; } //税收数额

        public void SetData(VarStore varStore)
        {
            // The position is reset first so the amount always comes from the row's first column.
            varStore.Position = 0;
            TaxationNum = varStore.GetInt();
        }
    }

    public class TaxationGetRecord : Record<TaxationData>
    {
        public TaxationGetRecord() : base(Civilization.GameLogic.Define.RecordNameDefine.RECORDNAME_TAXATIONGETRECORD)
        {
        }

        protected override void ReadItemData(int row, TaxationData item, VarStore varStore)
        {
            item.SetData(varStore);
        }
    }
}
