// Stand-in for the game's server: the role's quests, seven-day login, achievements, the guide and
// the red notes (see Program.cs).
using System;
using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Model;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Task;
using ClientNet;
using SysUtils;

namespace GameServerStandIn
{
    /// <summary>
    /// A quest as the server knows it: what it counts (a role property reaching Total), what its
    /// reward adds to the role's properties, and the quest accepted when it has been rewarded.
    /// </summary>
    public class ServerQuest
    {
        public int Id;
        public TaskTypes Type;
        public string CountedProp;
        public int Total;
        public string RewardProp;
        public int RewardCount;
        public int Next;
    }

    public partial class ServerRole
    {
        // The days (yyyyMMdd) the role has come into the game, first to last.
        public readonly List<int> LoginDays = new List<int>();
        // The seven-day login rewards the role has claimed, by day.
        public readonly HashSet<int> SevenDayClaimed = new HashSet<int>();
    }

    /// <summary>
    /// An achievement as the server knows it: a role property reaching each stage's total.
    /// </summary>
    public class ServerAchievement
    {
        public int Id;
        public string CountedProp;
        public int[] StageTotals;
        public string RewardProp;
        public int RewardCount;
    }

    public partial class ServerWorld
    {
        public const string TASK_RECORD = RecordNameDefine.RECORDNAME_TASKRECORD;
        public const string RED_NOTE_RECORD = RecordNameDefine.RECORDNAME_Red_Point;
        // TaskRecord's columns (TaskData.SetData): id, type, state, progress, total, accept time,
        // auto submit, source.
        private const int TASK_COLS = 8;
        private const int RED_NOTE_BITS = 64;

        // The quest lines the server hands out: a new role gets the first quest of each line (one
        // no other quest leads to). Their ids and rewards are those of
        // Config/ExtendsXml/TaskMain.xml and Reward.xml.
        public static readonly ServerQuest[] Quests =
        {
            new ServerQuest { Id = 1001, Type = TaskTypes.TASK_TYPE_MAIN, CountedProp = "Level", Total = 1, RewardProp = "PlayerExp", RewardCount = 50, Next = 1002 },
            new ServerQuest { Id = 1002, Type = TaskTypes.TASK_TYPE_MAIN, CountedProp = "Level", Total = 2, RewardProp = "PlayerExp", RewardCount = 100, Next = 0 },
            new ServerQuest { Id = 1101, Type = TaskTypes.TASK_TYPE_BRANCH, CountedProp = "Level", Total = 2, RewardProp = "PlayerExp", RewardCount = 40, Next = 0 },
            new ServerQuest { Id = 1201, Type = TaskTypes.TASK_TYPE_GROW, CountedProp = "Level", Total = 1, RewardProp = "PlayerExp", RewardCount = 30, Next = 0 },
        };

        // 128's seven-day login sub-commands (CS_LOGIN_REWARD): the list, a day's claim.
        private const int SEVEN_DAY_LIST = 2;
        private const int SEVEN_DAY_GET = 3;
        // The reward of day d of the seven-day login is row SEVEN_DAY_REWARD + d of Reward.xml.
        public const int SEVEN_DAY_REWARD = 1120;
        public const int SEVEN_DAY_EXP = 20;

        public const string ACHIEVEMENT_RECORD = RecordNameDefine.RECORDNAME_ACHIEVEMENTREC;
        // AchievementRec's columns (AchievementData.SetData): id, stage, state, progress.
        private const int ACHIEVEMENT_COLS = 4;

        // The achievements the server keeps, as in Config/Xml/Achievement.json; each stage's
        // reward adds RewardCount times the stage.
        public static readonly ServerAchievement[] Achievements =
        {
            new ServerAchievement { Id = 1, CountedProp = "Level", StageTotals = new[] { 1, 2 }, RewardProp = "PlayerExp", RewardCount = 30 },
            new ServerAchievement { Id = 2, CountedProp = "Level", StageTotals = new[] { 5 }, RewardProp = "PlayerExp", RewardCount = 60 },
        };

        partial void ServeTasks()
        {
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_RECEIVE_AWARD] = OnAchievementAward;
            // 128 also carries other areas' login and welfare rewards: the seven-day ones are
            // served here, the rest go on to whoever registered 128 before.
            Action<GameSession, VarStore> loginReward;
            mCustoms.TryGetValue(ClientMsgDefine.CLIENT_CUSTOMMSG_LOGIN_REWARD, out loginReward);
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_LOGIN_REWARD] = (session, args) =>
            {
                int sub = args.GetInt(0);
                if (sub == SEVEN_DAY_LIST || sub == SEVEN_DAY_GET)
                    OnSevenDayLogin(session, args);
                else if (loginReward != null)
                    loginReward(session, args);
                else
                    Console.WriteLine("GameServer: login reward " + sub + " not served");
            };
            mCustoms[(int)DNResMsgType.CODE_C2S_REQ_TRADE_HOUSE_NEW_TASK] = OnTaskRequest;
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_GUIDE] = OnGuide;
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_ASK_ASK_DEL_REDNOTE] = OnDeleteRedNote;
        }

        public static ServerQuest FindQuest(int id)
        {
            return Array.Find(Quests, q => q.Id == id);
        }

        /// <summary>
        /// Before the role's object goes to the client: the day counts among the role's login days;
        /// a role new to quests and achievements gets their first ones, achievements their progress,
        /// and the red-note record.
        /// </summary>
        partial void TasksEntering(ServerRole role)
        {
            int today = int.Parse(DateTime.UtcNow.ToString("yyyyMMdd"));
            if (!role.LoginDays.Contains(today))
                role.LoginDays.Add(today);
            role.SetProp("MonthlyLoginCount", VAR_TYPE.VAR_TYPE_INT, role.LoginDays.FindAll(d => d / 100 == today / 100).Count);
            if (!role.Tables.ContainsKey(TASK_RECORD))
            {
                ServerTable tasks = new ServerTable { Cols = TASK_COLS };
                foreach (ServerQuest quest in Quests)
                {
                    if (!Array.Exists(Quests, q => q.Next == quest.Id))
                        tasks.Rows.Add(QuestRow(role, quest));
                }
                role.Tables[TASK_RECORD] = tasks;
            }
            ServerTable achievements;
            if (!role.Tables.TryGetValue(ACHIEVEMENT_RECORD, out achievements))
            {
                achievements = new ServerTable { Cols = ACHIEVEMENT_COLS };
                foreach (ServerAchievement achievement in Achievements)
                    achievements.Rows.Add(AchievementRow(role, achievement, 1));
                role.Tables[ACHIEVEMENT_RECORD] = achievements;
            }
            // A stage not yet rewarded has its progress read again from the role.
            for (int i = 0; i < achievements.Rows.Count; i++)
            {
                VarStore row = achievements.Rows[i];
                ServerAchievement achievement = Array.Find(Achievements, a => a.Id == row.GetInt(0));
                if (achievement != null && row.GetInt(2) != (int)AchievementState.ACHIEVEMENT_STATE_AWD_RECIEVE)
                    achievements.Rows[i] = AchievementRow(role, achievement, row.GetInt(1));
            }
            if (!role.Tables.ContainsKey(RED_NOTE_RECORD))
            {
                ServerTable notes = new ServerTable { Cols = 1 };
                VarStore row = VarStore.CreateVarStore();
                row.AddInt64(0);
                notes.Rows.Add(row);
                role.Tables[RED_NOTE_RECORD] = notes;
            }
        }

        /// <summary>
        /// Once the client is ready: the seven-day notice, and each quest's progress read again
        /// from the role and the role's quests sent afresh (on_record_clear, then
        /// on_record_add_row).
        /// </summary>
        partial void TasksReady(GameSession session)
        {
            ServerRole role = session.Role;
            ServerTable tasks;
            if (role == null || !role.Tables.TryGetValue(TASK_RECORD, out tasks))
                return;
            SendSevenDayNotice(session);
            for (int i = 0; i < tasks.Rows.Count; i++)
            {
                ServerQuest quest = FindQuest(tasks.Rows[i].GetInt(0));
                if (quest != null)
                    tasks.Rows[i] = QuestRow(role, quest);
            }
            VarStore clear = VarStore.CreateVarStore();
            clear.AddUniqueID(role.Ident);
            clear.AddString(TASK_RECORD);
            session.Send(NetEventCode.on_record_clear, clear);
            if (tasks.Rows.Count == 0)
                return;
            VarStore added = VarStore.CreateVarStore();
            added.AddUniqueID(role.Ident);
            added.AddString(TASK_RECORD);
            added.AddInt(0);
            added.AddInt(tasks.Rows.Count);
            foreach (VarStore row in tasks.Rows)
                added.Append(row);
            session.Send(NetEventCode.on_record_add_row, added);
        }

        /// <summary>
        /// The quest's row: done (can submit) once the counted property has reached the total.
        /// </summary>
        private static VarStore QuestRow(ServerRole role, ServerQuest quest)
        {
            int progress = Math.Min(PropInt(role, quest.CountedProp), quest.Total);
            VarStore row = VarStore.CreateVarStore();
            row.AddInt(quest.Id);
            row.AddInt((int)quest.Type);
            row.AddInt((int)(progress >= quest.Total ? TaskStatusTypes.TASK_STATUS_CANSUBMIT : TaskStatusTypes.TASK_STATUS_DOING));
            row.AddString(progress.ToString());
            row.AddString(quest.Total.ToString());
            row.AddInt64(DateTimeOffset.UtcNow.ToUnixTimeSeconds());
            row.AddInt(0);
            row.AddString(string.Empty);
            return row;
        }

        /// <summary>
        /// The trade-house task request: its op code, then the quest. Submitting (op 0) a quest
        /// that can be submitted removes its row, adds its reward to the role, accepts the next
        /// quest and answers 210 (3, quest); any other quest is refused with 210 (2, quest,
        /// reason).
        /// </summary>
        private void OnTaskRequest(GameSession session, VarStore args)
        {
            int op = args.GetInt(0);
            int id = args.GetInt(1);
            if (op != (int)Civilization.GameLogic.TradeHouseTaskOpCode.SUBMIT_OR_EXCHANGE_TASK_SUBMIT)
            {
                Console.WriteLine("GameServer: task op " + op + " not served");
                return;
            }
            ServerRole role = session.Role;
            ServerTable tasks;
            role.Tables.TryGetValue(TASK_RECORD, out tasks);
            int row = tasks == null ? -1 : tasks.Rows.FindIndex(r => r.GetInt(0) == id);
            ServerQuest quest = FindQuest(id);
            if (row < 0 || quest == null || tasks.Rows[row].GetInt(2) != (int)TaskStatusTypes.TASK_STATUS_CANSUBMIT)
            {
                VarStore refused = VarStore.CreateVarStore();
                refused.AddInt(2);
                refused.AddInt(id);
                refused.AddString(row < 0 ? "not accepted" : "not done");
                SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_TASK_MSG, refused);
                return;
            }

            tasks.Rows.RemoveAt(row);
            VarStore removed = VarStore.CreateVarStore();
            removed.AddUniqueID(role.Ident);
            removed.AddString(TASK_RECORD);
            removed.AddInt(row);
            session.Send(NetEventCode.on_record_remove_row, removed);

            ChangeProp(session, quest.RewardProp, VAR_TYPE.VAR_TYPE_INT, PropInt(role, quest.RewardProp) + quest.RewardCount);

            ServerQuest next = FindQuest(quest.Next);
            if (next != null)
            {
                VarStore nextRow = QuestRow(role, next);
                tasks.Rows.Add(nextRow);
                VarStore added = VarStore.CreateVarStore();
                added.AddUniqueID(role.Ident);
                added.AddString(TASK_RECORD);
                added.AddInt(tasks.Rows.Count - 1);
                added.AddInt(1);
                added.Append(nextRow);
                session.Send(NetEventCode.on_record_add_row, added);
            }

            VarStore done = VarStore.CreateVarStore();
            done.AddInt(3);
            done.AddInt(id);
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_TASK_MSG, done);
        }

        /// <summary>
        /// An achievement's row at a stage: done once the counted property has reached the
        /// stage's total.
        /// </summary>
        private static VarStore AchievementRow(ServerRole role, ServerAchievement achievement, int stage)
        {
            int total = achievement.StageTotals[stage - 1];
            int progress = PropInt(role, achievement.CountedProp);
            VarStore row = VarStore.CreateVarStore();
            row.AddInt(achievement.Id);
            row.AddInt(stage);
            row.AddInt((int)(progress >= total ? AchievementState.ACHIEVEMENT_STATE_DONE : AchievementState.ACHIEVEMENT_STATE_DOING));
            row.AddInt64(progress);
            return row;
        }

        /// <summary>
        /// 312 with an achievement: a done stage has its reward added to the role and the row
        /// moves on to the next stage, or, after the last, to reward received (on_record_grid);
        /// any other is left as it is.
        /// </summary>
        private void OnAchievementAward(GameSession session, VarStore args)
        {
            ServerRole role = session.Role;
            int id = args.GetInt(0);
            ServerTable table;
            ServerAchievement achievement = Array.Find(Achievements, a => a.Id == id);
            if (achievement == null || !role.Tables.TryGetValue(ACHIEVEMENT_RECORD, out table))
                return;
            int row = table.Rows.FindIndex(r => r.GetInt(0) == id);
            if (row < 0 || table.Rows[row].GetInt(2) != (int)AchievementState.ACHIEVEMENT_STATE_DONE)
                return;
            int stage = table.Rows[row].GetInt(1);
            ChangeProp(session, achievement.RewardProp, VAR_TYPE.VAR_TYPE_INT, PropInt(role, achievement.RewardProp) + achievement.RewardCount * stage);
            VarStore values;
            if (stage < achievement.StageTotals.Length)
            {
                values = AchievementRow(role, achievement, stage + 1);
            }
            else
            {
                values = VarStore.CreateVarStore();
                values.AddInt(id);
                values.AddInt(stage);
                values.AddInt((int)AchievementState.ACHIEVEMENT_STATE_AWD_RECIEVE);
                values.AddInt64(table.Rows[row].GetInt64(3));
            }
            table.Rows[row] = values;
            VarStore grid = VarStore.CreateVarStore();
            grid.AddUniqueID(role.Ident);
            grid.AddString(ACHIEVEMENT_RECORD);
            grid.AddInt(ACHIEVEMENT_COLS - 1);
            for (int col = 1; col < ACHIEVEMENT_COLS; col++)
            {
                grid.AddInt(row);
                grid.AddInt(col);
                grid.AddVar(values.GetVar(col));
            }
            session.Send(NetEventCode.on_record_grid, grid);
        }

        /// <summary>
        /// A day of the seven-day login: got once claimed, claimable once the role has come in on
        /// that many days, else not yet.
        /// </summary>
        public static GetAwardState SevenDayState(ServerRole role, int day)
        {
            if (role.SevenDayClaimed.Contains(day))
                return GetAwardState.ACT_AWARD_STATE_GOT;
            return day <= role.LoginDays.Count ? GetAwardState.ACT_AWARD_STATE_CAN : GetAwardState.ACT_AWARD_STATE_CANNOT;
        }

        /// <summary>
        /// 409 (ACTION_NOTICE_TYPE_SEVEN_DAY): 1 while a day of the seven-day login can be
        /// claimed, else 0.
        /// </summary>
        private static void SendSevenDayNotice(GameSession session)
        {
            bool waiting = false;
            for (int day = 1; day <= 7; day++)
                waiting |= SevenDayState(session.Role, day) == GetAwardState.ACT_AWARD_STATE_CAN;
            VarStore notice = VarStore.CreateVarStore();
            notice.AddInt((int)Civilization.GameLogic.RedPoint.ActionNoticeType.ACTION_NOTICE_TYPE_SEVEN_DAY);
            notice.AddInt(waiting ? 1 : 0);
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_NEW_NOTIFY, notice);
        }

        /// <summary>
        /// 128, 2: the seven days (223: 2, 0, 7, then day, reward and state each). 128, 3 with a
        /// day: a claimable day is claimed and its reward added to the role (223: 3, day, 1, got);
        /// any other day is refused (223: 3, day, 0, its state); the seven-day notice follows.
        /// </summary>
        private void OnSevenDayLogin(GameSession session, VarStore args)
        {
            ServerRole role = session.Role;
            VarStore answer = VarStore.CreateVarStore();
            if (args.GetInt(0) == SEVEN_DAY_LIST)
            {
                answer.AddInt(SEVEN_DAY_LIST);
                answer.AddInt(0);
                answer.AddInt(7);
                for (int day = 1; day <= 7; day++)
                {
                    answer.AddInt(day);
                    answer.AddInt(SEVEN_DAY_REWARD + day);
                    answer.AddInt((int)SevenDayState(role, day));
                }
            }
            else
            {
                int day = args.GetInt(1);
                GetAwardState state = day >= 1 && day <= 7 ? SevenDayState(role, day) : GetAwardState.ACT_AWARD_STATE_UNKOWN;
                bool claimed = state == GetAwardState.ACT_AWARD_STATE_CAN;
                if (claimed)
                {
                    role.SevenDayClaimed.Add(day);
                    ChangeProp(session, "PlayerExp", VAR_TYPE.VAR_TYPE_INT, PropInt(role, "PlayerExp") + SEVEN_DAY_EXP * day);
                    state = GetAwardState.ACT_AWARD_STATE_GOT;
                }
                answer.AddInt(SEVEN_DAY_GET);
                answer.AddInt(day);
                answer.AddInt(claimed ? 1 : 0);
                answer.AddInt((int)state);
            }
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_LOGIN_REWARD, answer);
            if (args.GetInt(0) == SEVEN_DAY_GET)
                SendSevenDayNotice(session);
        }

        /// <summary>
        /// Gives the role a guide from its start; the role's client, when in the game, starts it at once.
        /// </summary>
        public void GiveGuide(ServerRole role, int guideId)
        {
            lock (mLock)
            {
                role.SetProp("GuideStep", VAR_TYPE.VAR_TYPE_INT, 0);
                role.SetProp("GuideID", VAR_TYPE.VAR_TYPE_INT, guideId);
                foreach (GameSession session in mSessions.FindAll(s => s.Role == role))
                {
                    ChangeProp(session, "GuideStep", VAR_TYPE.VAR_TYPE_INT, 0);
                    ChangeProp(session, "GuideID", VAR_TYPE.VAR_TYPE_INT, guideId);
                }
            }
        }

        /// <summary>
        /// 120: 0 (next step) with the guide and its step, kept as the role's GuideID and
        /// GuideStep; 1 (finish) ends the role's guide (GuideID 0).
        /// </summary>
        private void OnGuide(GameSession session, VarStore args)
        {
            switch (args.GetInt(0))
            {
                case 0:
                    ChangeProp(session, "GuideStep", VAR_TYPE.VAR_TYPE_INT, args.GetInt(2));
                    ChangeProp(session, "GuideID", VAR_TYPE.VAR_TYPE_INT, args.GetInt(1));
                    break;
                case 1:
                    ChangeProp(session, "GuideStep", VAR_TYPE.VAR_TYPE_INT, 0);
                    ChangeProp(session, "GuideID", VAR_TYPE.VAR_TYPE_INT, 0);
                    break;
                default:
                    Console.WriteLine("GameServer: guide request " + args.GetInt(0) + " not served");
                    break;
            }
        }

        /// <summary>
        /// Lights or clears red note index of the session's role (red_note_rec: 64 notes a row)
        /// and tells the client the row's new flags.
        /// </summary>
        public static void SetRedNote(GameSession session, int index, bool on)
        {
            ServerTable notes;
            if (index < 0 || !session.Role.Tables.TryGetValue(RED_NOTE_RECORD, out notes))
                return;
            int row = index / RED_NOTE_BITS;
            while (notes.Rows.Count <= row)
            {
                VarStore empty = VarStore.CreateVarStore();
                empty.AddInt64(0);
                notes.Rows.Add(empty);
                VarStore added = VarStore.CreateVarStore();
                added.AddUniqueID(session.Role.Ident);
                added.AddString(RED_NOTE_RECORD);
                added.AddInt(notes.Rows.Count - 1);
                added.AddInt(1);
                added.Append(empty);
                session.Send(NetEventCode.on_record_add_row, added);
            }
            long bit = 1L << (index % RED_NOTE_BITS);
            long flags = notes.Rows[row].GetInt64(0);
            flags = on ? flags | bit : flags & ~bit;
            VarStore values = VarStore.CreateVarStore();
            values.AddInt64(flags);
            notes.Rows[row] = values;
            VarStore grid = VarStore.CreateVarStore();
            grid.AddUniqueID(session.Role.Ident);
            grid.AddString(RED_NOTE_RECORD);
            grid.AddInt(row);
            grid.AddInt(0);
            grid.AddInt64(flags);
            session.Send(NetEventCode.on_record_single_grid, grid);
        }

        /// <summary>
        /// 343: the red note the player has seen, cleared.
        /// </summary>
        private void OnDeleteRedNote(GameSession session, VarStore args)
        {
            SetRedNote(session, args.GetInt(0), false);
        }
    }
}
