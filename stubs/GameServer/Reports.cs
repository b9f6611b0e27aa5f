// Stand-in for the game's server: the role's battle reports (see Program.cs).
using System;
using System.Collections.Generic;
using System.Text;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using ClientNet;

namespace GameServerStandIn
{
    /// <summary>
    /// A battle report's detail, kept by its uid: the result of each side's teams.
    /// </summary>
    public class ServerReportDetail
    {
        public string Uid;
        public string Result;
        // The two sides' json, as the battle engine took them (empty for a battle not computed).
        public string Attack = string.Empty;
        public string Defend = string.Empty;
        // The battle's flow: its actions, '#' between them, each an id and its values (ActionID).
        public string Flow = string.Empty;
    }

    public partial class ServerWorld
    {
        // The role's personal reports (RecordNameDefine.REPORT_PERSONALL): time, uid, then shorts
        // (side, x, y, result, read, collected, occupy, entries, flow) and the two sides' summary.
        public const string REPORT_TABLE = RecordNameDefine.REPORT_PERSONALL;
        private const int REPORT_COLS = 12;
        private const int REPORT_READ_COL = 6;
        // FightResultType and 210's sub-messages (CS_SUB_MSG_REPORT) and 310's (SCSubMsgReport).
        public const int FIGHT_WIN = 1;
        public const int FIGHT_FAILURE = 2;
        private const int REPORT_QUERY_LIST = 1;
        private const int REPORT_QUERY_DETAIL = 2;
        private const int REPORT_ALL_READ = 3;
        private const int REPORT_SEND_DETAIL = 2;
        private const int REPORT_SEND_ALL_READ = 5;

        private readonly Dictionary<string, ServerReportDetail> mReportDetails = new Dictionary<string, ServerReportDetail>();
        private int mNextReport = 1;

        private void ServeReports()
        {
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_QUERY_BATTLE_REPORT] = OnReport;
        }

        /// <summary>
        /// A battle the role's first formed army fought at (x, y) against an enemy of the given
        /// soldiers: its report goes to the role's reports (and to its client), its detail is kept
        /// for the overview. Returns the report's uid.
        /// </summary>
        public string AddBattleReport(ServerRole role, string enemy, int enemySoldiers, int x, int y)
        {
            lock (mLock)
            {
                return AddBattleReport(role, ArmiesOf(role).Armies.Find(a => a.GetString("ChiefUID").Length > 0), enemy, enemySoldiers, x, y);
            }
        }

        /// <summary>
        /// The same for a battle the given army fought, the larger side winning and each side
        /// losing as many as the other brought, at most its own.
        /// </summary>
        private string AddBattleReport(ServerRole role, ServerViewObj army, string enemy, int enemySoldiers, int x, int y, BarbarianCamp town = null)
        {
            int soldiers = army == null ? 0 : army.GetInt("SoldierCountMax");
            int result = soldiers > enemySoldiers ? FIGHT_WIN : FIGHT_FAILURE;
            int lost = Math.Min(soldiers, enemySoldiers);
            int enemyLost = Math.Min(enemySoldiers, soldiers);
            string json = "{\"result\":" + result + ",\"army\":[" + TeamResult(soldiers, lost) + "," + TeamResult(enemySoldiers, enemyLost) + "]}";
            return AddBattleReport(role, army, enemy, new[] { soldiers, lost, enemySoldiers, enemyLost }, result, x, y, json, string.Empty, string.Empty, town);
        }

        /// <summary>
        /// A report of a fought battle: the army's and the enemy's soldiers and losses (soldiers,
        /// lost, enemy soldiers, enemy lost), the result, the tile, and the detail the overview
        /// and the replay read: the result json and the two sides' json; a town the battle took
        /// is named, with its type and level, and the report marked as taking it.
        /// </summary>
        private string AddBattleReport(ServerRole role, ServerViewObj army, string enemy, int[] counts, int result, int x, int y, string resultJson, string attackJson, string defendJson, BarbarianCamp town = null)
        {
            {
                ServerViewObj chief = army == null ? null : HeroesOf(role).FindHero(army.GetString("ChiefUID"));
                int soldiers = counts[0], lost = counts[1], enemySoldiers = counts[2], enemyLost = counts[3];
                string uid = role.Ident + "-report" + mNextReport++;

                string[] summary =
                {
                    army == null ? "0" : army.GetInt("Formation").ToString(), role.Name, string.Empty,
                    chief == null ? string.Empty : chief.GetString("Config"), chief == null ? "0" : chief.GetInt("CharacterSuitID").ToString(),
                    chief == null ? "0" : chief.GetInt("Level").ToString(), "0", "0", lost.ToString(), soldiers.ToString(), "0",
                    "0", enemy, string.Empty, string.Empty, "0", "0", "0", "0", enemyLost.ToString(), enemySoldiers.ToString(), "0",
                    "0", town == null ? "0" : ((int)TOWN_TYPE).ToString(), town == null ? "0" : town.Level.ToString(), town == null ? string.Empty : town.Town,
                    "0", "0", "0", uid, BATTLE_STEP.ToString(), string.Empty, string.Empty, "1", "0",
                };
                VarStore row = VarStore.CreateVarStore();
                row.AddInt64(DateTimeOffset.UtcNow.ToUnixTimeSeconds());
                row.AddString(uid);
                row.AddShort(0);
                row.AddShort((short)x);
                row.AddShort((short)y);
                row.AddShort((short)result);
                row.AddShort(0);
                row.AddShort(0);
                row.AddShort((short)(town == null ? 0 : 1));
                row.AddShort(1);
                row.AddShort(0);
                row.AddWideStr(string.Join("|", summary));

                mReportDetails[uid] = new ServerReportDetail { Uid = uid, Result = resultJson, Attack = attackJson, Defend = defendJson };
                ReportTable(role);
                AddRow(role, REPORT_TABLE, row);
                return uid;
            }
        }

        /// <summary>A report's detail, or null.</summary>
        public ServerReportDetail ReportDetail(string uid)
        {
            lock (mLock)
            {
                ServerReportDetail detail;
                return mReportDetails.TryGetValue(uid, out detail) ? detail : null;
            }
        }

        private static string TeamResult(int soldiers, int lost)
        {
            StringBuilder team = new StringBuilder("{\"team\":[{");
            team.Append("\"armyPos\":0,\"isDead\":").Append(lost >= soldiers ? "true" : "false");
            team.Append(",\"soldierCount\":").Append(soldiers);
            team.Append(",\"wounderSoldierCountSum\":0,\"comAtkDamageSum\":0,\"teamSkillCountSum\":0,\"restoreSoldierCountSum\":0");
            team.Append(",\"loseSoldierCountSum\":").Append(lost);
            return team.Append("}]}").ToString();
        }

        private static ServerTable ReportTable(ServerRole role)
        {
            ServerTable table;
            if (!role.Tables.TryGetValue(REPORT_TABLE, out table))
            {
                table = new ServerTable { Cols = REPORT_COLS };
                role.Tables[REPORT_TABLE] = table;
            }
            return table;
        }

        /// <summary>
        /// 210: 1, the list, the side, the start, the amount: the personal reports are the role's
        /// table, and it has no alliance or kept ones (310: 1, the list, the side, 0). 2, the list,
        /// the uid: 310 (2, the battle's flow, the two sides, the result, the uid). 3: every report
        /// is read (310: 5).
        /// </summary>
        private void OnReport(GameSession session, VarStore args)
        {
            int sub = args.GetInt(0);
            VarStore answer = VarStore.CreateVarStore();
            switch (sub)
            {
                case REPORT_QUERY_LIST:
                    answer.AddInt(REPORT_QUERY_LIST);
                    answer.AddInt(args.GetInt(1));
                    answer.AddInt(args.GetInt(2));
                    answer.AddInt(0);
                    break;
                case REPORT_QUERY_DETAIL:
                    ServerReportDetail detail;
                    if (!mReportDetails.TryGetValue(args.GetString(2), out detail) || !ReportTable(session.Role).Rows.Exists(r => r.GetString(1) == detail.Uid))
                    {
                        Console.WriteLine("GameServer: no battle report " + args.GetString(2));
                        return;
                    }
                    answer.AddInt(REPORT_SEND_DETAIL);
                    answer.AddWideStr(detail.Flow);
                    answer.AddString(detail.Attack);
                    answer.AddString(detail.Defend);
                    answer.AddString(detail.Result);
                    answer.AddString(detail.Uid);
                    break;
                case REPORT_ALL_READ:
                    List<VarStore> rows = ReportTable(session.Role).Rows;
                    for (int i = 0; i < rows.Count; i++)
                    {
                        VarStore read = VarStore.CreateVarStore();
                        for (int col = 0; col < REPORT_COLS; col++)
                        {
                            if (col == REPORT_READ_COL)
                                read.AddShort(1);
                            else
                                read.AddVar(rows[i].GetVar(col));
                        }
                        rows[i] = read;
                    }
                    answer.AddInt(REPORT_SEND_ALL_READ);
                    break;
                default:
                    Console.WriteLine("GameServer: report sub-message " + sub + " not served");
                    return;
            }
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_REPORT, answer);
        }
    }
}
