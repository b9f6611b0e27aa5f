/*
 * Reads the friend application record into FriendsApplyData rows, one per pending request.
 * ReadItemData passes each row's store to SetData, which reads five columns in a fixed order.
 */
using Civilization.Core.Net;
using Civilization.Core.Var;

namespace Civilization.GameLogic.ServerData
{
    /// <summary>
    /// One row of "friend_apply_rec": the applicant's uid, name, portrait, alliance name and the note sent with the request.
    /// </summary>
    public class FriendsApplyData
    {
        public string uID { get; private set; }
        public string playerName { get; private set; }
        public int headID { get; private set; }
        public string allianName { get; private set; }
        public string additional { get; private set; }

        public void SetData(VarStore varStore)
        {
            // The cursor is rewound, so the uid is read first as a plain string. The name,
            // portrait id, alliance name and note follow, and the three text columns after the uid
            // are read as wide strings.
            varStore.Position = 0;
            uID = varStore.GetString();
            playerName = varStore.GetWideStr();
            headID = varStore.GetInt();
            allianName = varStore.GetWideStr();
            additional = varStore.GetWideStr();
        }
    }

    public class FriendsApplyRecord : Record<FriendsApplyData>
    {
        public FriendsApplyRecord() : base(Civilization.GameLogic.Define.RecordNameDefine.RECORDNAME_APPLYFRIENDS)
        {
        }

        protected override void ReadItemData(int row, FriendsApplyData item, VarStore varStore)
        {
            item.SetData(varStore);
        }
    }
}
