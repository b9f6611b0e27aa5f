// Stand-in for the game's server: the world's trend (its era, when the era began, the level caps
// the era allows) and each role's era rewards (see Program.cs).
using System;
using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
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
        public long TrendEraBegin = DateTimeOffset.UtcNow.ToUnixTimeSeconds();

        partial void ServeTrend()
        {
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_WORLD_TREND] = OnWorldTrend;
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
            days.AddInt((int)(DateTimeOffset.UtcNow.ToUnixTimeSeconds() - TrendEraBegin));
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
                TrendEraBegin = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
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
