// Stand-in for the game's server: the nation shop of an alliance that founded a nation (custom
// message 301, sub-commands 70 and 69, answered on 401 with 80, 83 and 85), see Alliance.cs.
using System;
using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.GameFuncSwitch;

namespace GameServerStandIn
{
    public class ServerNationWare
    {
        public int Award;
        public string Item;
        public int Amount;
        public int Exploit;
        public int JoinDays;
        public int Stock;
    }

    public partial class ServerAlliance
    {
        // What is left of each ware of the nation shop (by award id) today.
        public readonly Dictionary<int, int> WaresLeft = new Dictionary<int, int>();
        public DateTime WaresDay = DateTime.UtcNow.Date;
    }

    /// <summary>
    /// A nation's members buy the wares of its shop for exploit (ExploitCur): each ware once a
    /// day, a few wares a day, while the alliance's stock of it lasts and once they have been in
    /// the alliance the days the ware asks. Each purchase is a row (the award id) of the role's
    /// nation_shop_buy_rec, cleared each day.
    /// </summary>
    public partial class ServerWorld
    {
        private const int GUILD_BUY_SHOP_WARES = 69;
        private const int GUILD_QUERY_SHOP_WARES = 70;
        private const int GUILD_SHOP_WARES_RESULT = 80;
        private const int GUILD_BUY_SHOP_WARES_SUCCE = 83;
        private const int GUILD_NATION_SHOP_UNITINFO = 85;
        public const string NATION_SHOP_REC = RecordNameDefine.NATION_SHOP_BUY_REC;
        public const int NATION_SHOP_BUYS_A_DAY = 2;

        // The wares of Config/ExtendsXml/NationShopData.xml, their awards of Reward.xml, and each's stock a day.
        public static readonly ServerNationWare[] NationWares =
        {
            new ServerNationWare { Award = 9600001, Item = "Exp1001", Amount = 5, Exploit = 100, JoinDays = 0, Stock = 10 },
            new ServerNationWare { Award = 9600002, Item = "Exp1002", Amount = 2, Exploit = 300, JoinDays = 0, Stock = 5 },
            new ServerNationWare { Award = 9600003, Item = "Exp1002", Amount = 10, Exploit = 500, JoinDays = 7, Stock = 3 },
        };

        private readonly Dictionary<ServerRole, DateTime> mNationShopDay = new Dictionary<ServerRole, DateTime>();

        /// <summary>The role's purchases of the nation shop and of the conquer shop.</summary>
        partial void AllianceShopEntering(ServerRole role)
        {
            Table(role, NATION_SHOP_REC, 1);
            Table(role, CONQUER_SHOP_REC, 3);
            NewConquerDay(role);
        }

        /// <summary>The modules this world has on (SWITCH_MODULE_QUERY): the alliances' shop.</summary>
        partial void AllianceShopReady(GameSession session)
        {
            VarStore modules = VarStore.CreateVarStore();
            modules.AddString(((int)SWITCH_UPDATA_MODULE.SWITCH_UPDATA_MODULE_ID_GUILD_SHOP).ToString());
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_SWITCH_MODULE_QUERY, modules);
        }

        /// <summary>Sets the role's exploit, as battles earn it.</summary>
        public void SetExploit(ServerRole role, int exploit)
        {
            lock (mLock)
                SetRoleProp(role, "ExploitCur", VAR_TYPE.VAR_TYPE_INT, exploit);
        }

        private bool OnAllianceShop(GameSession session, ServerAlliance own, VarStore args)
        {
            int sub = args.GetInt(0);
            if (sub != GUILD_QUERY_SHOP_WARES && sub != GUILD_BUY_SHOP_WARES)
                return false;
            if (own == null || own.State < NATION_STATE_FIRST)
                return true;
            lock (mLock)
            {
                NewWaresDay(own);
                NewNationShopDay(session.Role);
                if (sub == GUILD_QUERY_SHOP_WARES)
                    SendNationWares(session, own);
                else
                    BuyNationWare(session, own, args.GetInt(1));
            }
            return true;
        }

        private static void NewWaresDay(ServerAlliance alliance)
        {
            if (alliance.WaresLeft.Count > 0 && alliance.WaresDay == DateTime.UtcNow.Date)
                return;
            alliance.WaresDay = DateTime.UtcNow.Date;
            foreach (ServerNationWare ware in NationWares)
                alliance.WaresLeft[ware.Award] = ware.Stock;
        }

        /// <summary>A new day clears the role's purchases.</summary>
        private void NewNationShopDay(ServerRole role)
        {
            DateTime day;
            if (mNationShopDay.TryGetValue(role, out day) && day == DateTime.UtcNow.Date)
                return;
            mNationShopDay[role] = DateTime.UtcNow.Date;
            ServerTable bought = Table(role, NATION_SHOP_REC, 1);
            while (bought.Rows.Count > 0)
                RemoveRow(role, NATION_SHOP_REC, bought.Rows.Count - 1);
        }

        private static long JoinedAt(ServerRole role)
        {
            IVar value;
            return role.Props.TryGetValue("JoinGuildDate", out value) ? value.GetInt64() : 0;
        }

        /// <summary>80: purchases a day, the alliance's cities, when the role joined, then each ware's id, stock left and stock.</summary>
        private void SendNationWares(GameSession session, ServerAlliance alliance)
        {
            VarStore answer = VarStore.CreateVarStore();
            answer.AddInt(GUILD_SHOP_WARES_RESULT);
            answer.AddInt(NATION_SHOP_BUYS_A_DAY);
            answer.AddInt(0);
            answer.AddInt64(JoinedAt(session.Role));
            answer.AddInt(NationWares.Length);
            foreach (ServerNationWare ware in NationWares)
            {
                answer.AddInt(ware.Award);
                answer.AddInt(alliance.WaresLeft[ware.Award]);
                answer.AddInt(ware.Stock);
            }
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_GUILD, answer);
        }

        /// <summary>
        /// 69 (award id): the ware is bought when the role has not bought it today, has purchases
        /// left today, has been in the alliance long enough, holds the exploit, and the stock
        /// lasts. The buyer hears 83; every member online hears the ware's stock (85).
        /// </summary>
        private void BuyNationWare(GameSession session, ServerAlliance alliance, int award)
        {
            ServerRole role = session.Role;
            ServerNationWare ware = Array.Find(NationWares, w => w.Award == award);
            ServerTable bought = Table(role, NATION_SHOP_REC, 1);
            int exploit = PropInt(role, "ExploitCur");
            bool ok = ware != null && !bought.Rows.Exists(r => r.GetInt(0) == award) && bought.Rows.Count < NATION_SHOP_BUYS_A_DAY
                && Now() - JoinedAt(role) >= ware.JoinDays * 24L * 3600
                && exploit >= ware.Exploit && alliance.WaresLeft[award] > 0;
            if (!ok)
                return;
            SetRoleProp(role, "ExploitCur", VAR_TYPE.VAR_TYPE_INT, exploit - ware.Exploit);
            alliance.WaresLeft[award]--;
            VarStore row = VarStore.CreateVarStore();
            row.AddInt(award);
            AddRow(role, NATION_SHOP_REC, row);
            GiveItem(session, ware.Item, ware.Amount);
            SendAllianceAnswer(session, GUILD_BUY_SHOP_WARES_SUCCE, award);
            foreach (ServerRole member in alliance.Members)
            {
                foreach (GameSession other in SessionsOf(member))
                    SendAllianceAnswer(other, GUILD_NATION_SHOP_UNITINFO, award, alliance.WaresLeft[award], ware.Stock);
            }
        }
    }
}
