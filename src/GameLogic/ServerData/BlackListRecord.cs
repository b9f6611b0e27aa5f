/*
 * Holds the player's block list from "blacklist_rec", one BlackListData per row, filled by SetData
 * from the row's columns.
 */
using Civilization.Core.Net;
using Civilization.Core.Var;

namespace Civilization.GameLogic.ServerData
{
    /// <summary>
    /// One row of "blacklist_rec": the blocked player's uid, name, portrait and alliance name.
    /// </summary>
    public class BlackListData
    {
        public string uID { get; private set; }
        public string playerName { get; private set; }
        public int headID { get; private set; }
        public string allianName { get; private set; }

        public void SetData(VarStore varStore)
        {
            // The read position is reset; the uid is read as a string, and the two names as wide
            // strings around the portrait id, in column order.
            varStore.Position = 0;
            uID = varStore.GetString();
            playerName = varStore.GetWideStr();
            headID = varStore.GetInt();
            allianName = varStore.GetWideStr();
        }
    }

    public class BlackListRecord : Record<BlackListData>
    {
        public BlackListRecord() : base(Civilization.GameLogic.Define.RecordNameDefine.RECORDNAME_BLACKLIST)
        {
        }

        protected override void ReadItemData(int row, BlackListData item, VarStore varStore)
        {
            item.SetData(varStore);
        }
    }
}
