/*
 * Reads the arena shop table one ware at a time. ReadItemData takes a row number and that row's
 * columns and passes both to ArenaShopData.SetData, so each ware keeps its table row.
 */
using Civilization.Core.Net;
using Civilization.Core.Var;

namespace Civilization.GameLogic.ServerData
{
    /// <summary>
    /// One ware of "ArenaShopRec": its index in the arena shop table and whether it was bought (1).
    /// </summary>
    public class ArenaShopData
    {
        public int Index { get; private set; }
        public bool State { get; private set; }
        public int Row { get; private set; }

        public void SetData(VarStore varStore, int row)
        {
            // Rewinds to the first column, so the index and then the bought flag are read in
            // column order.
            varStore.Position = 0;
            Index = varStore.GetInt();
            // Only the value 1 counts as bought; 0 or any other number reads as not bought.
            State = varStore.GetInt() == 1;
            Row = row;
        }
    }

    public class ArenaShopRecord : Record<ArenaShopData>
    {
        public ArenaShopRecord() : base(Civilization.GameLogic.Define.RecordNameDefine.RECORDNAME_ARENASHOPREC)
        {
        }

        protected override void ReadItemData(int row, ArenaShopData item, VarStore varStore)
        {
            item.SetData(varStore, row);
        }
    }
}
