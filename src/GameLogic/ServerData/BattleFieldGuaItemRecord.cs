/*
 * Holds the rows of "BattleField_Item_Rec", each filled into a BattleFieldGuaData giving an item
 * id and count.
 */
using Civilization.Core.Net;
using Civilization.Core.Var;

namespace Civilization.GameLogic.ServerData
{
    /// <summary>
    /// One item won in idle battles, from "BattleField_Item_Rec": the item id and count.
    /// </summary>
    public class BattleFieldGuaData
    {
        public string strItemId { get; private set; }
        public int count { get; private set; }

        public void SetData(VarStore varStore)
        {
            // The read position is reset, then the item id string and the count int are read in
            // column order.
            varStore.Position = 0;
            strItemId = varStore.GetString();
            count = varStore.GetInt();
        }
    }

    public class BattleFieldGuaItemRecord : Record<BattleFieldGuaData>
    {
        public BattleFieldGuaItemRecord() : base(Civilization.GameLogic.Define.RecordNameDefine.BATTLEFIELD_ITEM_REC)
        {
        }

        protected override void ReadItemData(int row, BattleFieldGuaData item, VarStore varStore)
        {
            item.SetData(varStore);
        }
    }
}
