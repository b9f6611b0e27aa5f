// Stand-in for the game's server: the world's trend (its era, when the era began, the level caps
// the era allows), each role's era rewards, and each role's daily city affairs (see Program.cs).
using System;
using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.GameLogic;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Service;
using ClientNet;
using SysUtils;

namespace GameServerStandIn
{
    public partial class ServerWorld
    {
        // Sub-types of messages 116/213 (WorldTrendHelper.CS_Award and SC_SUB_Info).
        private const int TREND_QUERY = 1;
        private const int TREND_RECEIVE = 2;
        private const int TREND_DAYS = 3;
        // Reward states of the WorldTrendRewardRec rows (WorldTrendHelper.TrendAwardState).
        private const int TREND_REWARD_NOT_RECEIVED = 0;
        private const int TREND_REWARD_RECEIVED = 1;
        private const int TREND_REWARD_COLS = 3;

        // Per era, from peace on (WorldTrendHelper.EraIndex): the main city's level cap, the
        // player's level cap (20 plus the PlayerLevelLimitAdd of the eras so far, as
        // Config/ExtendsXml/WorldTrend.xml holds them for the client) and the era's reward.
        private static readonly int[] EraBuildLevelCap = { 10, 15, 20, 25, 30, 30, 30 };
        private static readonly int[] EraPlayerLevelCap = { 20, 30, 40, 50, 60, 60, 60 };
        private static readonly int[] EraRewardId = { 1, 2, 3, 4, 5, 6, 7 };

        /// <summary>The world's era (an index of the arrays above) and when it began.</summary>
        public int TrendEra;
        public long TrendEraBegin = Now();

        // Columns of DailyAffairsRec: the affair, whether it can still be chosen
        // (AffairsChooseState: 0 yes), the options chosen so far ("id,id").
        private const int AFFAIRS_COLS = 3;
        private const int AFFAIRS_CAN_CHOOSE = 0;
        private const int AFFAIRS_DONE = 1;
        // Answers of 212 (DailyTaskPanelService): the affair's first options; a choice's reward.
        private const int AFFAIRS_OPTIONS = 1;
        private const int AFFAIRS_REWARD = 2;

        /// <summary>An option of a daily affair: the options it leads to (none: the affair
        /// ends with it) and the reward its choice gives.</summary>
        public class ServerAffairOption
        {
            public int[] Next;
            public int Reward;
        }

        // The daily affairs each role has and their first options (Config/Xml/EuropeStyle/
        // DailyAffairs.json), and the options (Config/Xml/AffairsOption.json).
        private static readonly Dictionary<int, int[]> DailyAffairs = new Dictionary<int, int[]>
        {
            { 1, new[] { 101, 102 } },
            { 2, new[] { 101, 102 } },
        };
        private static readonly Dictionary<int, ServerAffairOption> AffairOptions = new Dictionary<int, ServerAffairOption>
        {
            { 101, new ServerAffairOption { Next = new[] { 111, 112 }, Reward = 1 } },
            { 102, new ServerAffairOption { Next = new int[0], Reward = 2 } },
            { 111, new ServerAffairOption { Next = new int[0], Reward = 3 } },
            { 112, new ServerAffairOption { Next = new int[0], Reward = 4 } },
        };

        partial void ServeTrend()
        {
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_WORLD_TREND] = OnWorldTrend;
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_DAILY_AFFAIRS] = OnDailyAffairs;
            mCustoms[(int)DNResMsgType.CODE_C2S_REQ_TRADE_HOUSE_SELECT_OPT] = OnAffairOption;
        }

        /// <summary>
        /// The role's era rewards: a row (era, reward, state) for each era the world has reached.
        /// </summary>
        partial void TrendEntering(ServerRole role)
        {
            ServerTable table;
            if (!role.Tables.TryGetValue(RecordNameDefine.RECORDNAME_WorldTrendRewardRec, out table))
            {
                table = new ServerTable { Cols = TREND_REWARD_COLS };
                role.Tables[RecordNameDefine.RECORDNAME_WorldTrendRewardRec] = table;
            }
            for (int era = table.Rows.Count; era <= TrendEra; era++)
            {
                table.Rows.Add(TrendRewardRow(era));
            }
            if (!role.Tables.ContainsKey(RecordNameDefine.RECORDNAME_DAILYAFFAIRSRECORD))
            {
                ServerTable affairs = new ServerTable { Cols = AFFAIRS_COLS };
                foreach (int affair in DailyAffairs.Keys)
                {
                    VarStore row = VarStore.CreateVarStore();
                    row.AddInt(affair);
                    row.AddInt(AFFAIRS_CAN_CHOOSE);
                    row.AddString(string.Empty);
                    affairs.Rows.Add(row);
                }
                role.Tables[RecordNameDefine.RECORDNAME_DAILYAFFAIRSRECORD] = affairs;
            }
        }

        /// <summary>
        /// 115 [1, affair]: the affair's first options, 212 [1, affair, option...], when the role
        /// has that affair.
        /// </summary>
        private void OnDailyAffairs(GameSession session, VarStore args)
        {
            int affair = args.GetInt(1);
            ServerTable table;
            int[] options;
            if (args.GetInt(0) != (int)ClientToServerType.Query || !DailyAffairs.TryGetValue(affair, out options)
                || !session.Role.Tables.TryGetValue(RecordNameDefine.RECORDNAME_DAILYAFFAIRSRECORD, out table)
                || table.Rows.Find(r => r.GetInt(0) == affair) == null)
                return;
            VarStore answer = VarStore.CreateVarStore();
            answer.AddInt(AFFAIRS_OPTIONS);
            answer.AddInt(affair);
            foreach (int option in options)
                answer.AddInt(option);
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_DAILY_AFFAIRS, answer);
        }

        /// <summary>
        /// 1302 [1, row, option]: an option of the affair in that row of DailyAffairsRec, one of
        /// those offered now (the first options, or those the last choice leads to). It joins the
        /// row's history; an option that leads nowhere ends the affair. Answered by its reward,
        /// 212 [2, reward].
        /// </summary>
        private void OnAffairOption(GameSession session, VarStore args)
        {
            int rowIndex = args.GetInt(1);
            int option = args.GetInt(2);
            ServerTable table;
            if (args.GetInt(0) != (int)TradeHouseSelectOptionOpCode.TRADE_HOUSE_SELECT_OPT_OP_SELECT_OPT
                || !session.Role.Tables.TryGetValue(RecordNameDefine.RECORDNAME_DAILYAFFAIRSRECORD, out table)
                || rowIndex < 0 || rowIndex >= table.Rows.Count)
                return;
            VarStore row = table.Rows[rowIndex];
            int[] offered;
            if (row.GetInt(1) != AFFAIRS_CAN_CHOOSE || !DailyAffairs.TryGetValue(row.GetInt(0), out offered))
                return;
            string history = row.GetString(2);
            if (history.Length > 0)
            {
                string[] chosen = history.Split(',');
                offered = AffairOptions[int.Parse(chosen[chosen.Length - 1])].Next;
            }
            if (Array.IndexOf(offered, option) < 0)
                return;
            ServerAffairOption picked = AffairOptions[option];
            SetCell(session.Role, RecordNameDefine.RECORDNAME_DAILYAFFAIRSRECORD, rowIndex, 2, VAR_TYPE.VAR_TYPE_STRING,
                history.Length > 0 ? history + "," + option : option.ToString());
            if (picked.Next.Length == 0)
                SetCell(session.Role, RecordNameDefine.RECORDNAME_DAILYAFFAIRSRECORD, rowIndex, 1, VAR_TYPE.VAR_TYPE_INT, AFFAIRS_DONE);
            VarStore answer = VarStore.CreateVarStore();
            answer.AddInt(AFFAIRS_REWARD);
            answer.AddInt(picked.Reward);
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_DAILY_AFFAIRS, answer);
        }

        private static VarStore TrendRewardRow(int era)
        {
            VarStore row = VarStore.CreateVarStore();
            row.AddInt(era);
            row.AddInt(EraRewardId[era]);
            row.AddInt(TREND_REWARD_NOT_RECEIVED);
            return row;
        }

        /// <summary>
        /// 116: [sub, ...]. A query is answered with the era's state and its days so far; a claim
        /// [2, era] marks the era's reward received when the world has reached that era and the
        /// reward is still open, and answers [2, era].
        /// </summary>
        private void OnWorldTrend(GameSession session, VarStore args)
        {
            if (session.Role == null)
                return;
            int sub = args.GetInt(0);
            if (sub == TREND_QUERY)
            {
                SendTrend(session);
                return;
            }
            if (sub != TREND_RECEIVE)
                return;
            int era = args.GetInt(1);
            ServerTable table;
            if (!session.Role.Tables.TryGetValue(RecordNameDefine.RECORDNAME_WorldTrendRewardRec, out table)
                || era < 0 || era >= table.Rows.Count || era > TrendEra
                || table.Rows[era].GetInt(2) != TREND_REWARD_NOT_RECEIVED)
                return;
            SetCell(session.Role, RecordNameDefine.RECORDNAME_WorldTrendRewardRec, era, 2, VAR_TYPE.VAR_TYPE_INT, TREND_REWARD_RECEIVED);
            VarStore answer = VarStore.CreateVarStore();
            answer.AddInt(TREND_RECEIVE);
            answer.AddInt(era);
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_WORLD_TREND, answer);
        }

        /// <summary>
        /// 213 [1, era, begin, city level cap, player level cap, main cities, (alliance state,
        /// count)...], then [3, seconds the era has lasted].
        /// </summary>
        private void SendTrend(GameSession session)
        {
            int cities = 0;
            foreach (ServerAccount account in mAccounts.Values)
                foreach (ServerRole role in account.Roles)
                    if (PropInt(role, "IsMainCityExist") == 1)
                        cities++;
            VarStore data = VarStore.CreateVarStore();
            data.AddInt(TREND_QUERY);
            data.AddInt(TrendEra);
            data.AddInt64(TrendEraBegin);
            data.AddInt(EraBuildLevelCap[TrendEra]);
            data.AddInt(EraPlayerLevelCap[TrendEra]);
            data.AddInt(cities);
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_WORLD_TREND, data);

            VarStore days = VarStore.CreateVarStore();
            days.AddInt(TREND_DAYS);
            days.AddInt((int)(Now() - TrendEraBegin));
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_WORLD_TREND, days);
        }

        /// <summary>
        /// The world moves on to the next era: each role gains the new era's reward row and each
        /// client in the world is told the new state.
        /// </summary>
        public void AdvanceEra()
        {
            lock (mLock)
            {
                if (TrendEra + 1 >= EraRewardId.Length)
                    return;
                TrendEra++;
                TrendEraBegin = Now();
                foreach (ServerAccount account in mAccounts.Values)
                    foreach (ServerRole role in account.Roles)
                        if (role.Tables.ContainsKey(RecordNameDefine.RECORDNAME_WorldTrendRewardRec))
                            AddRow(role, RecordNameDefine.RECORDNAME_WorldTrendRewardRec, TrendRewardRow(TrendEra));
                foreach (GameSession session in mSessions)
                    if (session.Role != null)
                        SendTrend(session);
            }
        }
    }
}
