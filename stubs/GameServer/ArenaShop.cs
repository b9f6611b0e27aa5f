// Stand-in for the game's server: the arena's shop (see Program.cs).
using System;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;

namespace GameServerStandIn
{
    public partial class ServerWorld
    {
        public const int ERROR_SHOP_BOUGHT = 5101;
        public const int ERROR_SHOP_COST = 5102;

        // 601's kinds of shop (ShopType) and its actions (ShopArenaPanelService): 1 buys a ware.
        private const int SHOP_TYPE_ARENA = 2;
        private const int SHOP_BUY = 1;
        // The arena shop's wares (Config/Xml/ShopArena.json by Index): the arena points a ware
        // costs, and the item and amount it gives.
        private static readonly int[] ArenaWareCosts = { 10, 40 };
        private static readonly string[] ArenaWareItems = { "Exp1001", "Exp1001" };
        private static readonly int[] ArenaWareAmounts = { 1, 5 };

        /// <summary>Sets the role's arena points, as its fights earn them.</summary>
        public void SetArenaPoints(ServerRole role, int points)
        {
            lock (mLock)
                SetRoleProp(role, "ArenaScorePoint", VAR_TYPE.VAR_TYPE_INT, points);
        }

        /// <summary>
        /// A role's arena shop (ArenaShopRec: the ware's index, 1 once bought) holds each ware
        /// from its first entry.
        /// </summary>
        private static void ArenaShopEntering(ServerRole role)
        {
            if (role.Tables.ContainsKey(RecordNameDefine.RECORDNAME_ARENASHOPREC))
                return;
            ServerTable table = new ServerTable { Cols = 2 };
            for (int i = 0; i < ArenaWareCosts.Length; i++)
            {
                VarStore row = VarStore.CreateVarStore();
                row.AddInt(i + 1);
                row.AddInt(0);
                table.Rows.Add(row);
            }
            role.Tables[RecordNameDefine.RECORDNAME_ARENASHOPREC] = table;
        }

        /// <summary>
        /// 601 (1, the shop, the ware's index): a ware of the arena shop not yet bought is paid in
        /// arena points and its item goes to the bag; the ware's row is marked bought, and the
        /// buy is answered by 501 (1, the shop, the index).
        /// </summary>
        private void OnShop(GameSession session, VarStore args)
        {
            int action = args.GetInt(0);
            if (action != SHOP_BUY || args.GetInt(1) != SHOP_TYPE_ARENA)
            {
                Console.WriteLine("GameServer: shop message " + action + " of shop " + args.GetInt(1) + " not served");
                return;
            }
            ServerRole role = session.Role;
            int index = args.GetInt(2);
            ServerTable table = role.Tables[RecordNameDefine.RECORDNAME_ARENASHOPREC];
            int at = table.Rows.FindIndex(r => r.GetInt(0) == index);
            if (at < 0 || table.Rows[at].GetInt(1) == 1)
            {
                SendError(session, ERROR_SHOP_BOUGHT);
                return;
            }
            int points = PropInt(role, "ArenaScorePoint");
            if (points < ArenaWareCosts[index - 1])
            {
                SendError(session, ERROR_SHOP_COST);
                return;
            }
            ChangeProp(session, "ArenaScorePoint", VAR_TYPE.VAR_TYPE_INT, points - ArenaWareCosts[index - 1]);
            GiveItem(session, ArenaWareItems[index - 1], ArenaWareAmounts[index - 1]);
            VarStore row = VarStore.CreateVarStore();
            row.AddInt(index);
            row.AddInt(1);
            SetRow(session, RecordNameDefine.RECORDNAME_ARENASHOPREC, at, row);
            VarStore answer = VarStore.CreateVarStore();
            answer.AddInt(SHOP_BUY);
            answer.AddInt(SHOP_TYPE_ARENA);
            answer.AddInt(index);
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_SHOP, answer);
        }
    }
}
