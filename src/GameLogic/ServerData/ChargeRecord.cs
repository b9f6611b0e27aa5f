/*
 * Holds the rows of "charge_item_record", each filled into a ChargeData that keeps only the
 * product id.
 */
using Civilization.Core.Net;
using Civilization.Core.Var;

namespace Civilization.GameLogic.ServerData
{
    /// <summary>
    /// One product of "charge_item_record" the player has paid for.
    /// </summary>
    public class ChargeData
    {
        public string ProductID { get; private set; }

        public void SetData(VarStore varStore)
        {
            varStore.Position = 0;
            // The read position is reset so the single product id column is read from the start.
            ProductID = varStore.GetString();
        }
    }

    public class ChargeRecord : Record<ChargeData>
    {
        public ChargeRecord() : base(Civilization.GameLogic.Define.RecordNameDefine.RECORDNAME_CHARGEITEMREC)
        {
        }

        protected override void ReadItemData(int row, ChargeData item, VarStore varStore)
        {
            item.SetData(varStore);
        }
    }
}
