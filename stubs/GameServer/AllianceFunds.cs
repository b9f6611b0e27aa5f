// Stand-in for the game's server: an alliance's orders, given by its members from their bags and
// spent on treasure hunts (custom messages 558, 334 and 335, answered on 423 and 424), see
// Alliance.cs.
using System;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;

namespace GameServerStandIn
{
    public partial class ServerAlliance
    {
        // The orders its members gave (AllianceInfo.AllianceOrderAmount), and its treasure hunts
        // today and this week.
        public int Orders;
        public int HuntsToday;
        public int HuntsThisWeek;
        public DateTime HuntDay = DateTime.UtcNow.Date;
    }

    /// <summary>
    /// A member uses the alliance orders of its bag to give them to its alliance; one holding the
    /// right to manage the alliance's buildings spends them on treasure hunts, a few a day and a
    /// week, each hunt of the GuildFindTre table costing its orders.
    /// </summary>
    public partial class ServerWorld
    {
        public const int HUNTS_A_DAY = 3;
        public const int HUNTS_A_WEEK = 10;
        // The right to manage the alliance's buildings (EAllianceRight.GUILD_AUZ_MANAGE_GUILD_BUILD).
        private const int RIGHT_MANAGE_BUILD = 1 << 4;
        // The hunts of Config/ExtendsXml/GuildFindTre.xml and the orders each costs.
        private static readonly System.Collections.Generic.Dictionary<int, int> HuntCosts = new System.Collections.Generic.Dictionary<int, int>
        {
            { 1, 5 }, { 2, 10 }, { 3, 20 },
        };

        private void ServeAllianceFunds()
        {
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_ASK_UPDATE_GUILDTRE_DATA] = (session, args) => SendTreasureData(session);
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_ASK_FIND_GUILDTRE] = OnTreasureHunt;
        }

        /// <summary>
        /// Using alliance orders gives them to the user's alliance; a role in none cannot use them.
        /// False for any other item.
        /// </summary>
        private bool UseAllianceItem(GameSession session, ServerHeroes heroes, ServerViewObj item, string config, int amount)
        {
            if (config != ALLIANCE_ORDER_ITEM)
                return false;
            ServerAlliance alliance = AllianceOf(session.Role);
            if (alliance == null)
            {
                SendError(session, ERROR_ITEM_NOT_USABLE);
                return true;
            }
            SpendItem(session, heroes, item, amount);
            lock (mLock)
                alliance.Orders += amount;
            return true;
        }

        private static void NewHuntDay(ServerAlliance alliance)
        {
            DateTime today = DateTime.UtcNow.Date;
            if (alliance.HuntDay == today)
                return;
            if ((int)today.DayOfWeek == 1 || (today - alliance.HuntDay).TotalDays >= 7)
                alliance.HuntsThisWeek = 0;
            alliance.HuntsToday = 0;
            alliance.HuntDay = today;
        }

        /// <summary>423: cities, new-land cities, hunts today and a day, this week and a week, orders.</summary>
        private void SendTreasureData(GameSession session)
        {
            ServerAlliance alliance = AllianceOf(session.Role);
            VarStore answer = VarStore.CreateVarStore();
            answer.AddInt(0);
            answer.AddInt(0);
            if (alliance != null)
                NewHuntDay(alliance);
            answer.AddInt(alliance != null ? alliance.HuntsToday : 0);
            answer.AddInt(HUNTS_A_DAY);
            answer.AddInt(alliance != null ? alliance.HuntsThisWeek : 0);
            answer.AddInt(HUNTS_A_WEEK);
            answer.AddInt(alliance != null ? alliance.Orders : 0);
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_GUILD_TRE_DATA, answer);
        }

        /// <summary>334 (hunt): one with the right, orders enough and hunts left spends them; 424 tells the counts.</summary>
        private void OnTreasureHunt(GameSession session, VarStore args)
        {
            ServerAlliance alliance = AllianceOf(session.Role);
            int cost;
            if (alliance == null || !HuntCosts.TryGetValue(args.GetInt(0), out cost))
                return;
            NewHuntDay(alliance);
            bool ok = (PropInt(session.Role, "GuildRight") & RIGHT_MANAGE_BUILD) != 0 && alliance.Orders >= cost
                && alliance.HuntsToday < HUNTS_A_DAY && alliance.HuntsThisWeek < HUNTS_A_WEEK;
            if (!ok)
                return;
            alliance.Orders -= cost;
            alliance.HuntsToday++;
            alliance.HuntsThisWeek++;
            VarStore answer = VarStore.CreateVarStore();
            answer.AddInt(alliance.HuntsToday);
            answer.AddInt(alliance.HuntsThisWeek);
            answer.AddInt(alliance.Orders);
            foreach (ServerRole member in alliance.Members)
            {
                foreach (GameSession other in SessionsOf(member))
                    SendCustom(other, ServerMsgDefine.SERVER_CUSTOMMSG_GUILD_TRE_DAYANDWEEK_COUNTCHANGE, answer);
            }
        }
    }
}
