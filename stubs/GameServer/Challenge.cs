// Stand-in for the game's server: the main city's challenges (see Program.cs).
using System;
using System.Collections.Generic;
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
        // The general challenge's rank list (general_rank_list) is by the rounds a role has won.
        private const string GENERAL_ROUNDS_WON = "GeneralRoundsWon";
        // The challenge NPC of the main city (Config/ExtendsXml/ChallengeConf.xml).
        private const int CHALLENGE_NPC = 30030;
        // The hero that leads a challenge's NPC army.
        private const string CHALLENGE_NPC_HERO = "Hero1002";

        // The new formation challenge (CHALLENGE_FORMATION_NEW): a day's fights against its NPC
        // armies in turn, each of a level one above the one before.
        public const int CHALLENGE_FORMATION_NEW = 4;
        public const int FORMATION_NEW_FIGHTS = 3;
        public const int FORMATION_NEW_ARMIES = 3;
        private const int FORMATION_NEW_NPC = 20001;
        private const int FORMATION_NEW_EXP = 30;
        // challenge_rec_new (NewFormationChallengeRecord): type, fights today, fights a day,
        // difficulty, armies, armies left, army, NPC army, start time, state, army type, cleared.
        public const string FORMATION_NEW_REC = RecordNameDefine.RECORDNAME_NEW_CHALLENGE_REC;
        private const int FORMATION_NEW_COL_COUNT = 1;
        private const int FORMATION_NEW_COL_TOTAL = 2;
        private const int FORMATION_NEW_COL_DIFFICULTY = 3;
        private const int FORMATION_NEW_COL_ARMIES = 4;
        private const int FORMATION_NEW_COL_LEFT = 5;
        private const int FORMATION_NEW_COL_NPC = 7;
        private const int FORMATION_NEW_COL_CLEARED = 11;
        // The rank challenge (CHALLENGE_FORMATION_RANK): as the new formation challenge, the day's
        // fights against its NPC armies in turn, at its difficulty (50: the NPC group of
        // RankChallenge50); each army beaten counts in the role's RankChallengeVecNum, by which
        // the rank service ranks the roles (rank_challenge_list). challenge_rec_rank
        // (RankChallengeRecord): challenge_rec_new's columns, then city type and NPC group.
        public const int CHALLENGE_FORMATION_RANK = 5;
        public const string RANK_REC = RecordNameDefine.RECORDNAME_RANK_CHALLENGE_REC;
        private const string RANK_REWARD_REC = RecordNameDefine.RECORDNAME_RANK_CHA_REWARD_REC;
        private const int RANK_DIFFICULTY = 50;
        private const int RANK_NPC_GROUP = 1;
        // challenge_rec (ChallengeRecord): type, round, fights today, army, start time, state.
        public const string CHALLENGE_REC = RecordNameDefine.RECORDNAME_CHALLENGE_REC;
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
        // The rewards of the fights won that the client has not yet said it is done with (310).
        private readonly Dictionary<string, int> mChallengeRewards = new Dictionary<string, int>();

        // Idle battle (143): while the general challenge stands at a round, each IDLE_SECONDS give
        // an experience card for that round and one for each round won before it into the role's
        // box (BattleField_Item_Rec: item, amount, and BattleField_TotalOnlineTime, the idle
        // seconds it holds, at most IDLE_MAX_SECONDS), which the role collects into its bag. The
        // time each role's box was last filled up to.
        private const int IDLE_CAL_ITEM = 0;
        private const int IDLE_GET_REWARD = 1;
        public const int IDLE_SECONDS = 60;
        private const int IDLE_MAX_SECONDS = 8 * 3600;
        public const string IDLE_ITEM = "Exp1001";
        public const string IDLE_ITEM_REC = RecordNameDefine.BATTLEFIELD_ITEM_REC;
        public readonly Dictionary<ServerRole, long> IdleSince = new Dictionary<ServerRole, long>();
        // The rounds whose reward (314) the role has taken.
        private readonly Dictionary<ServerRole, HashSet<int>> mRoundRewards = new Dictionary<ServerRole, HashSet<int>>();

        partial void ServeChallenge()
        {
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_CHALLENGE] = OnChallenge;
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_DELAY_BT_REWARD] = OnChallengeSeen;
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_BATTLE_FIELD] = OnIdleBattle;
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_GENERAL_REWARD] = OnChallengeRewards;
        }

        /// <summary>
        /// A role's challenges open at its first entry: the general challenge at its first round,
        /// with the last round it may reach (GeneralFinalRound).
        /// </summary>
        partial void ChallengeEntering(ServerRole role)
        {
            ArenaShopEntering(role);
            if (!role.Tables.ContainsKey(RecordNameDefine.CHALLENGE_GUARD_REC))
                role.Tables[RecordNameDefine.CHALLENGE_GUARD_REC] = new ServerTable { Cols = 2 };
            if (!role.Tables.ContainsKey(RANK_REC))
            {
                role.Tables[RANK_REC] = new ServerTable { Cols = 14 };
                role.Tables[RANK_REWARD_REC] = new ServerTable { Cols = 3 };
                role.SetProp("RankChallengeVecNum", VAR_TYPE.VAR_TYPE_INT, 0);
            }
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
            role.Tables[FORMATION_NEW_REC] = new ServerTable { Cols = 12 };
            role.Tables[IDLE_ITEM_REC] = new ServerTable { Cols = 2 };
            role.SetProp("GeneralFinalRound", VAR_TYPE.VAR_TYPE_INT, CHALLENGE_ROUNDS);
        }

        /// <summary>
        /// Tells the client that its challenges are open (408, 4), so that it reads them from the
        /// role's challenge_rec, and adds the new formation and rank challenges' rows to
        /// challenge_rec_new and challenge_rec_rank.
        /// </summary>
        partial void ChallengeReady(GameSession session)
        {
            if (session.Role == null || !session.Role.Tables.ContainsKey(FORMATION_NEW_REC))
                return;
            VarStore open = VarStore.CreateVarStore();
            open.AddInt(CHALLENGE_OPEN);
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_CHALLENGE, open);
            ReadyFormationRow(session, FORMATION_NEW_REC, CHALLENGE_FORMATION_NEW, 1);
            ReadyFormationRow(session, RANK_REC, CHALLENGE_FORMATION_RANK, RANK_DIFFICULTY);
            ReadyGuards(session);
        }

        /// <summary>
        /// The new formation challenge's NPC armies in challenge_guard_rec (the army, 1 once it is
        /// beaten), told to the client as they are added, as the challenge's row is.
        /// </summary>
        private void ReadyGuards(GameSession session)
        {
            ServerTable table = session.Role.Tables[RecordNameDefine.CHALLENGE_GUARD_REC];
            List<VarStore> rows = new List<VarStore>(table.Rows);
            for (int i = rows.Count; i < FORMATION_NEW_ARMIES; i++)
            {
                VarStore row = VarStore.CreateVarStore();
                row.AddInt(FORMATION_NEW_NPC + i);
                row.AddInt(0);
                rows.Add(row);
            }
            VarStore clear = VarStore.CreateVarStore();
            clear.AddUniqueID(session.Role.Ident);
            clear.AddString(RecordNameDefine.CHALLENGE_GUARD_REC);
            session.Send(NetEventCode.on_record_clear, clear);
            table.Rows.Clear();
            foreach (VarStore row in rows)
                AddRow(session, RecordNameDefine.CHALLENGE_GUARD_REC, row);
        }

        /// <summary>
        /// A formation challenge's row (the day's fights, its difficulty, its armies and the next
        /// NPC army), told to the client as it is added (its record is read from the start of the
        /// game, before the role comes).
        /// </summary>
        private void ReadyFormationRow(GameSession session, string name, int type, int difficulty)
        {
            ServerTable table = session.Role.Tables[name];
            List<VarStore> rows = new List<VarStore>(table.Rows);
            if (rows.Count == 0)
            {
                VarStore row = VarStore.CreateVarStore();
                row.AddInt(type);
                row.AddInt(0);
                row.AddInt(FORMATION_NEW_FIGHTS);
                row.AddInt(difficulty);
                row.AddInt(FORMATION_NEW_ARMIES);
                row.AddInt(FORMATION_NEW_ARMIES);
                row.AddString(string.Empty);
                row.AddInt(FORMATION_NEW_NPC);
                row.AddInt64(0L);
                row.AddInt(0);
                row.AddInt(0);
                row.AddInt(0);
                if (table.Cols > 12)
                {
                    row.AddInt(0);
                    row.AddInt(RANK_NPC_GROUP);
                }
                rows.Add(row);
            }
            VarStore clear = VarStore.CreateVarStore();
            clear.AddUniqueID(session.Role.Ident);
            clear.AddString(name);
            session.Send(NetEventCode.on_record_clear, clear);
            table.Rows.Clear();
            foreach (VarStore row in rows)
                AddRow(session, name, row);
        }

        /// <summary>
        /// 309: the sub-message, then its values. 0 is a hero's super training (Training.cs). 1 and 3 (challenge type, army, city): the army's
        /// chief fights the NPC army of the challenge's round (the general challenge's round, or
        /// the new formation challenge's next army, while the day's fights last) and wins at the
        /// round's level or above; a win opens the next round and gives its reward (the general
        /// challenge's once the client is done with the fight, 310). The fight is answered
        /// by 408 (1, the type, the city) and 411 (in sight, the fight, its type, the result, the
        /// NPC, type and round). 2 (type): the fight is not watched, answered by 408 (5).
        /// </summary>
        private void OnChallenge(GameSession session, VarStore args)
        {
            int sub = args.GetInt(0);
            if (sub == SUPER_TRAIN)
            {
                OnSuperTrain(session, args);
                return;
            }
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
            // The rank challenge is fought as the new formation challenge, in its own table.
            bool formation = type == CHALLENGE_FORMATION_NEW || type == CHALLENGE_FORMATION_RANK;
            string name = type == CHALLENGE_FORMATION_RANK ? RANK_REC : formation ? FORMATION_NEW_REC : CHALLENGE_REC;
            ServerTable table = role.Tables[name];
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
            VarStore old = table.Rows[at];
            // The round (the general challenge's, or the new formation's next NPC army) and the
            // level its NPC army's hero is of.
            int round;
            int roundCol;
            int countCol;
            if (formation)
            {
                round = old.GetInt(FORMATION_NEW_COL_ARMIES) - old.GetInt(FORMATION_NEW_COL_LEFT) + 1;
                roundCol = FORMATION_NEW_COL_LEFT;
                countCol = FORMATION_NEW_COL_COUNT;
                if (old.GetInt(FORMATION_NEW_COL_COUNT) >= old.GetInt(FORMATION_NEW_COL_TOTAL) || old.GetInt(FORMATION_NEW_COL_LEFT) <= 0)
                {
                    SendError(session, ERROR_CHALLENGE_DONE);
                    return;
                }
            }
            else
            {
                round = old.GetInt(CHALLENGE_COL_ROUND);
                roundCol = CHALLENGE_COL_ROUND;
                countCol = CHALLENGE_COL_COUNT;
                if (round > CHALLENGE_ROUNDS)
                {
                    SendError(session, ERROR_CHALLENGE_DONE);
                    return;
                }
            }
            bool win = hero.GetInt("Level") >= round;
            // What a win leaves in the round's column: the new formation's armies left, or the
            // general challenge's next round.
            int won = formation ? old.GetInt(FORMATION_NEW_COL_LEFT) - 1 : round + 1;
            VarStore row = VarStore.CreateVarStore();
            for (int c = 0; c < table.Cols; c++)
            {
                if (c == roundCol)
                    row.AddInt(win ? won : old.GetInt(c));
                else if (c == countCol)
                    row.AddInt(old.GetInt(c) + 1);
                else if (formation && c == FORMATION_NEW_COL_NPC)
                    row.AddInt(FORMATION_NEW_NPC + (win ? round : round - 1));
                else if (formation && c == FORMATION_NEW_COL_CLEARED)
                    row.AddInt(win && won == 0 ? 1 : 0);
                else
                    row.AddVar(old.GetVar(c));
            }
            SetRow(session, name, at, row);
            string fightUid = role.Ident + "-challenge" + mNextChallengeFight++;
            // The general challenge's reward waits for the client to be done with the fight (310);
            // the new formation's comes with it.
            if (win && formation)
                ChangeProp(session, "PlayerExp", VAR_TYPE.VAR_TYPE_INT, PropInt(role, "PlayerExp") + FORMATION_NEW_EXP);
            if (win && type == CHALLENGE_FORMATION_NEW && round <= role.Tables[RecordNameDefine.CHALLENGE_GUARD_REC].Rows.Count)
            {
                VarStore beaten = VarStore.CreateVarStore();
                beaten.AddInt(FORMATION_NEW_NPC + round - 1);
                beaten.AddInt(1);
                SetRow(session, RecordNameDefine.CHALLENGE_GUARD_REC, round - 1, beaten);
            }
            if (win && type == CHALLENGE_FORMATION_RANK)
                ChangeProp(session, "RankChallengeVecNum", VAR_TYPE.VAR_TYPE_INT, PropInt(role, "RankChallengeVecNum") + 1);
            else if (win)
                mChallengeRewards[fightUid] = ChallengeRewardExp[round - 1];
            int npc = formation ? old.GetInt(FORMATION_NEW_COL_NPC) : ChallengeNpcs[round - 1];

            if (formation)
                ChallengeReport(role, army, hero, npc, type, round, win, old.GetInt(FORMATION_NEW_COL_DIFFICULTY));

            string city = args.GetString(3);
            VarStore over = VarStore.CreateVarStore();
            over.AddInt(CHALLENGE_OVER);
            over.AddInt(type);
            over.AddString(city);
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_CHALLENGE, over);
            VarStore fight = VarStore.CreateVarStore();
            fight.AddInt(FIGHT_IN_SIGHT);
            fight.AddString(fightUid);
            fight.AddInt(BATTLE_TYPE_YANWU);
            fight.AddInt(win ? CHALLENGE_WON : CHALLENGE_LOST);
            fight.AddWideStr(npc + "," + type + "," + round);
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_INNER_FIGHT, fight);
        }

        /// <summary>
        /// A new formation challenge's fight goes to the role's reports (and its client) as a
        /// challenge fight (BattleType.BT_YANWU; its NPC army, the challenge's type and the
        /// round): the day's fights at a difficulty are the rounds of one flow, which the client
        /// replays round by round (BattleDemoPanel). The NPC army's hero is of the round's level.
        /// </summary>
        private void ChallengeReport(ServerRole role, ServerViewObj army, ServerViewObj hero, int npc, int type, int round, bool win, int flow)
        {
            int soldiers = army.GetInt("SoldierCountMax");
            string uid = role.Ident + "-report" + mNextReport++;
            string[] summary =
            {
                army.GetInt("Formation").ToString(), role.Name, string.Empty, hero.GetString("Config"), hero.GetInt("CharacterSuitID").ToString(),
                hero.GetInt("Level").ToString(), "0", "0", win ? "0" : soldiers.ToString(), soldiers.ToString(), "0",
                "0", "Npc_" + npc, string.Empty, CHALLENGE_NPC_HERO, "0", round.ToString(), "0", "0", "0", "0", "0",
                "0", "0", "0", string.Empty, "0", BATTLE_TYPE_YANWU.ToString(), "0", uid, "0", npc + "," + type + "," + round, string.Empty, "1", "0",
            };
            VarStore row = VarStore.CreateVarStore();
            row.AddInt64(Now());
            row.AddString(uid);
            row.AddShort(0);
            row.AddShort(0);
            row.AddShort(0);
            row.AddShort((short)(win ? FIGHT_WIN : FIGHT_FAILURE));
            row.AddShort(0);
            row.AddShort(0);
            row.AddShort(0);
            row.AddShort(1);
            row.AddShort((short)flow);
            row.AddWideStr(string.Join("|", summary));
            ReportTable(role);
            AddRow(role, REPORT_TABLE, row);
        }

        /// <summary>
        /// 310 (2, the fight, 1 watched or 2 not): the client is done with a challenge's fight, and
        /// the reward of a fight won is given then, once.
        /// </summary>
        private void OnChallengeSeen(GameSession session, VarStore args)
        {
            int exp;
            string fightUid = args.GetString(1);
            if (!fightUid.StartsWith(session.Role.Ident + "-") || !mChallengeRewards.TryGetValue(fightUid, out exp))
                return;
            mChallengeRewards.Remove(fightUid);
            ChangeProp(session, "PlayerExp", VAR_TYPE.VAR_TYPE_INT, PropInt(session.Role, "PlayerExp") + exp);
        }

        /// <summary>
        /// The round the role's general challenge stands at (the first not yet won).
        /// </summary>
        private static int ChallengeRound(ServerRole role)
        {
            ServerTable table;
            if (!role.Tables.TryGetValue(CHALLENGE_REC, out table))
                return 1;
            VarStore row = table.Rows.Find(r => r.GetInt(0) == CHALLENGE_GENERAL);
            return row == null ? 1 : row.GetInt(CHALLENGE_COL_ROUND);
        }

        /// <summary>
        /// 143: 0 fills the role's box with the idle periods passed since it was last filled
        /// (answered by 244: 0, how many kinds, each item and amount added); 1 empties the box into
        /// the role's bag (244: 1, how many kinds, each item and amount, no heroes' experience).
        /// The first request starts the role's idle time.
        /// </summary>
        private void OnIdleBattle(GameSession session, VarStore args)
        {
            int sub = args.GetInt(0);
            ServerRole role = session.Role;
            if (!role.Tables.ContainsKey(IDLE_ITEM_REC))
                role.Tables[IDLE_ITEM_REC] = new ServerTable { Cols = 2 };
            List<VarStore> box = role.Tables[IDLE_ITEM_REC].Rows;
            VarStore answer = VarStore.CreateVarStore();
            answer.AddInt(sub);
            if (sub == IDLE_CAL_ITEM)
            {
                long now = Now();
                long since;
                if (!IdleSince.TryGetValue(role, out since))
                    since = now;
                int held = PropInt(role, "BattleField_TotalOnlineTime");
                long periods = Math.Min(now - since, IDLE_MAX_SECONDS - held) / IDLE_SECONDS;
                int amount = (int)Math.Max(0, periods) * ChallengeRound(role);
                IdleSince[role] = periods > 0 ? since + periods * IDLE_SECONDS : since;
                answer.AddInt64(amount > 0 ? 1 : 0);
                if (amount > 0)
                {
                    ChangeProp(session, "BattleField_TotalOnlineTime", VAR_TYPE.VAR_TYPE_INT, held + (int)periods * IDLE_SECONDS);
                    int at = box.FindIndex(r => r.GetString(0) == IDLE_ITEM);
                    VarStore row = VarStore.CreateVarStore();
                    row.AddString(IDLE_ITEM);
                    row.AddInt((at < 0 ? 0 : box[at].GetInt(1)) + amount);
                    if (at < 0)
                        AddRow(session, IDLE_ITEM_REC, row);
                    else
                        SetRow(session, IDLE_ITEM_REC, at, row);
                    answer.AddString(IDLE_ITEM);
                    answer.AddInt(amount);
                }
            }
            else if (sub == IDLE_GET_REWARD)
            {
                answer.AddInt(box.Count);
                foreach (VarStore row in box)
                {
                    GiveItem(session, row.GetString(0), row.GetInt(1));
                    answer.AddString(row.GetString(0));
                    answer.AddInt(row.GetInt(1));
                }
                answer.AddInt(0);
                box.Clear();
                VarStore clear = VarStore.CreateVarStore();
                clear.AddUniqueID(role.Ident);
                clear.AddString(IDLE_ITEM_REC);
                session.Send(NetEventCode.on_record_clear, clear);
                ChangeProp(session, "BattleField_TotalOnlineTime", VAR_TYPE.VAR_TYPE_INT, 0);
                IdleSince[role] = Now();
            }
            else
            {
                Console.WriteLine("GameServer: battle field sub-message " + sub + " not served");
                return;
            }
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_BATTLE_FIELD, answer);
        }

        /// <summary>
        /// 314 (HeroChallengeRewardPanel, NewGeneralChallengePanel): 2 asks for the general
        /// challenge's round rewards, answered by 412 (2, how many, then each: the reward, its
        /// state (GernaerRewardStatus: 1 not yet, 2 to take, 3 taken), the round); 1 (the row, the
        /// round) takes a won round's reward once, answered by 412 (1, 1 taken or 0, the round,
        /// the reward).
        /// </summary>
        private void OnChallengeRewards(GameSession session, VarStore args)
        {
            ServerRole role = session.Role;
            HashSet<int> taken;
            if (!mRoundRewards.TryGetValue(role, out taken))
            {
                taken = new HashSet<int>();
                mRoundRewards.Add(role, taken);
            }
            VarStore answer = VarStore.CreateVarStore();
            int sub = args.GetInt(0);
            answer.AddInt(sub);
            if (sub == 2)
            {
                int won = ChallengeRound(role) - 1;
                answer.AddInt(CHALLENGE_ROUNDS);
                for (int round = 1; round <= CHALLENGE_ROUNDS; round++)
                {
                    answer.AddInt(int.Parse(ChallengeRewards[round - 1]));
                    answer.AddInt(taken.Contains(round) ? 3 : round <= won ? 2 : 1);
                    answer.AddInt(round);
                }
            }
            else if (sub == 1)
            {
                int round = args.GetInt(2);
                bool ok = round >= 1 && round < ChallengeRound(role) && round <= CHALLENGE_ROUNDS && taken.Add(round);
                if (ok)
                    ChangeProp(session, "PlayerExp", VAR_TYPE.VAR_TYPE_INT, PropInt(role, "PlayerExp") + ChallengeRewardExp[round - 1]);
                answer.AddInt(ok ? 1 : 0);
                answer.AddInt(round);
                answer.AddInt(ok ? int.Parse(ChallengeRewards[round - 1]) : 0);
            }
            else
            {
                Console.WriteLine("GameServer: general reward sub-message " + sub + " not served");
                return;
            }
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_GENERAL_REWARD, answer);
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
