// Stand-in for the game's server: the main city's challenges (see Program.cs).
using System;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using ClientNet;

namespace GameServerStandIn
{
    public partial class ServerWorld
    {
        public const int ERROR_CHALLENGE_NOT_OPEN = 5001;
        public const int ERROR_CHALLENGE_NO_HERO = 5002;
        public const int ERROR_CHALLENGE_DONE = 5003;

        // The general challenge (ChallengeType.CHALLENGE_GENERAL) and the rounds it has
        // (Config/Xml/GeneralChallenge.json: each round's NPC army, whose hero is of the round's
        // level, and its reward, a row of Reward.xml).
        public const int CHALLENGE_GENERAL = 2;
        public const int CHALLENGE_ROUNDS = 3;
        private static readonly int[] ChallengeNpcs = { 10001, 10002, 10003 };
        private static readonly string[] ChallengeRewards = { "1121", "1122", "1123" };
        // What a round's reward gives (Reward.xml: its PlayerExp).
        private static readonly int[] ChallengeRewardExp = { 20, 40, 60 };
        // The challenge NPC of the main city (Config/ExtendsXml/ChallengeConf.xml).
        private const int CHALLENGE_NPC = 30030;

        // challenge_rec (ChallengeRecord): type, round, fights today, army, start time, state.
        public const string CHALLENGE_REC = "challenge_rec";
        private const int CHALLENGE_COL_ROUND = 1;
        private const int CHALLENGE_COL_COUNT = 2;
        // 309's sub-messages (ChallengeDataService.CS_CHALLENGE_MSG) and 408's (SC_CHALLENGE_MSG).
        private const int CHALLENGE_FIGHT = 1;
        private const int CHALLENGE_SKIP = 2;
        private const int CHALLENGE_FIGHT_AGAIN = 3;
        private const int CHALLENGE_OVER = 1;
        private const int CHALLENGE_OPEN = 4;
        private const int CHALLENGE_JUMP_OVER = 5;
        // 411: the fight was in the client's sight (INNER_FIGHT_INSIGHT), a challenge fight
        // (BattleType.BT_YANWU), won or lost (FightResultType).
        private const int FIGHT_IN_SIGHT = 1;
        private const int BATTLE_TYPE_YANWU = 1;
        private const int CHALLENGE_WON = 1;
        private const int CHALLENGE_LOST = 2;

        private int mNextChallengeFight = 1;

        partial void ServeChallenge()
        {
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_CHALLENGE] = OnChallenge;
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_DELAY_BT_REWARD] = OnChallengeSeen;
        }

        /// <summary>
        /// A role's challenges open at its first entry: the general challenge at its first round,
        /// with the last round it may reach (GeneralFinalRound).
        /// </summary>
        partial void ChallengeEntering(ServerRole role)
        {
            if (role.Tables.ContainsKey(CHALLENGE_REC))
                return;
            ServerTable table = new ServerTable { Cols = 6 };
            VarStore row = VarStore.CreateVarStore();
            row.AddInt(CHALLENGE_GENERAL);
            row.AddInt(1);
            row.AddInt(0);
            row.AddString(string.Empty);
            row.AddInt64(0L);
            row.AddInt(0);
            table.Rows.Add(row);
            role.Tables[CHALLENGE_REC] = table;
            role.SetProp("GeneralFinalRound", VAR_TYPE.VAR_TYPE_INT, CHALLENGE_ROUNDS);
        }

        /// <summary>
        /// Tells the client that its challenges are open (408, 4), so that it reads them from the
        /// role's challenge_rec.
        /// </summary>
        partial void ChallengeReady(GameSession session)
        {
            VarStore open = VarStore.CreateVarStore();
            open.AddInt(CHALLENGE_OPEN);
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_CHALLENGE, open);
        }

        /// <summary>
        /// 309: the sub-message, then its values. 1 and 3 (challenge type, army, city): the army's
        /// chief fights the NPC army of the challenge's round and wins at the round's level or
        /// above; a win gives the round's reward and opens the next round. The fight is answered
        /// by 408 (1, the type, the city) and 411 (in sight, the fight, its type, the result, the
        /// NPC, type and round). 2 (type): the fight is not watched, answered by 408 (5).
        /// </summary>
        private void OnChallenge(GameSession session, VarStore args)
        {
            int sub = args.GetInt(0);
            if (sub == CHALLENGE_SKIP)
            {
                VarStore skipped = VarStore.CreateVarStore();
                skipped.AddInt(CHALLENGE_JUMP_OVER);
                SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_CHALLENGE, skipped);
                return;
            }
            if (sub != CHALLENGE_FIGHT && sub != CHALLENGE_FIGHT_AGAIN)
            {
                Console.WriteLine("GameServer: challenge sub-message " + sub + " not served");
                return;
            }
            ServerRole role = session.Role;
            int type = args.GetInt(1);
            ServerTable table = role.Tables[CHALLENGE_REC];
            int at = table.Rows.FindIndex(r => r.GetInt(0) == type);
            if (at < 0)
            {
                SendError(session, ERROR_CHALLENGE_NOT_OPEN);
                return;
            }
            ServerViewObj army = ArmiesOf(role).Find(args.GetString(2));
            ServerViewObj hero = army == null ? null : HeroesOf(role).FindHero(army.GetString("ChiefUID"));
            if (hero == null)
            {
                SendError(session, ERROR_CHALLENGE_NO_HERO);
                return;
            }
            int round = table.Rows[at].GetInt(CHALLENGE_COL_ROUND);
            if (round > CHALLENGE_ROUNDS)
            {
                SendError(session, ERROR_CHALLENGE_DONE);
                return;
            }
            bool win = hero.GetInt("Level") >= round;
            VarStore row = VarStore.CreateVarStore();
            for (int c = 0; c < table.Cols; c++)
            {
                if (c == CHALLENGE_COL_ROUND)
                    row.AddInt(win ? round + 1 : round);
                else if (c == CHALLENGE_COL_COUNT)
                    row.AddInt(table.Rows[at].GetInt(c) + 1);
                else
                    row.AddVar(table.Rows[at].GetVar(c));
            }
            SetRow(session, CHALLENGE_REC, at, row);
            if (win)
            {
                int exp = PropInt(role, "PlayerExp") + ChallengeRewardExp[round - 1];
                ChangeProp(session, "PlayerExp", VAR_TYPE.VAR_TYPE_INT, exp);
            }

            string city = args.GetString(3);
            VarStore over = VarStore.CreateVarStore();
            over.AddInt(CHALLENGE_OVER);
            over.AddInt(type);
            over.AddString(city);
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_CHALLENGE, over);
            VarStore fight = VarStore.CreateVarStore();
            fight.AddInt(FIGHT_IN_SIGHT);
            fight.AddString(role.Ident + "-challenge" + mNextChallengeFight++);
            fight.AddInt(BATTLE_TYPE_YANWU);
            fight.AddInt(win ? CHALLENGE_WON : CHALLENGE_LOST);
            fight.AddWideStr(ChallengeNpcs[round - 1] + "," + type + "," + round);
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_INNER_FIGHT, fight);
        }

        /// <summary>
        /// 310 (2, the fight, 1 watched or 2 not): the client has seen a challenge's fight; its
        /// result was kept when it was fought.
        /// </summary>
        private void OnChallengeSeen(GameSession session, VarStore args)
        {
        }

        /// <summary>
        /// Replaces a row of a table of the session's role and tells the client of each value
        /// (on_record_grid: ident, table, how many cells, then each cell's row, column and value).
        /// </summary>
        private static void SetRow(GameSession session, string table, int at, VarStore row)
        {
            session.Role.Tables[table].Rows[at] = row;
            VarStore args = VarStore.CreateVarStore();
            args.AddUniqueID(session.Role.Ident);
            args.AddString(table);
            args.AddInt(row.GetCount());
            for (int c = 0; c < row.GetCount(); c++)
            {
                args.AddInt(at);
                args.AddInt(c);
                args.AddVar(row.GetVar(c));
            }
            session.Send(NetEventCode.on_record_grid, args);
        }
    }
}
