// Stand-in for the game's rank web service (see Program.cs): the players' rank lists, built from
// the world's roles at each request, answered over HTTP on 127.0.0.1 in the web services' text
// form (SysUtils.TextProtocal), at the address the game server names on connecting.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Civilization.Core.Var;
using SysUtils;

namespace GameServerStandIn
{
    public partial class ServerWorld
    {
        // Requests of the simple handler (Civilization.GameLogic.Rank.SimpleClientServiceCMD) and
        // the answers' kinds (GlobalRankREQ).
        private const int RANK_GET_RANGE = 2;
        private const int RANK_GET_RANK = 3;
        private const int RANK_GET_SCORE = 4;
        private const int REQ_GET_SCORE = 2;
        private const int REQ_GET_RANK = 4;
        private const int REQ_GET_RANGE = 5;

        // Each personal list: the role properties of its row's columns, '|' joined, the first the
        // one it is ordered by ("Name" is the role's name).
        private static readonly Dictionary<string, string[]> RankLists = new Dictionary<string, string[]>
        {
            { "personal_rank_list", new[] { "RankNobility", "ExploitCur", "Level", "PlayerCityCounts", "GridAmount", "Name" } },
            { "per_exploit_rank_list", new[] { "ExploitCur", "RankNobility", "Level", "PlayerCityCounts", "GridAmount", "Name" } },
            { "level_rank_list", new[] { "Level", "RankNobility", "ExploitCur", "PlayerCityCounts", "GridAmount", "Name" } },
            { "grid_amount_rank_list", new[] { "GridAmount", "RankNobility", "ExploitCur", "Level", "PlayerCityCounts", "Name" } },
            { "cur_atk_value_list", new[] { "TotalAtkCityValue", "RankNobility", "ExploitCur", "Level", "PlayerCityCounts", "GridAmount", "Name" } },
            { "rank_challenge_list", new[] { "RankChallengeVecNum", "Level", "Name", "PhotoID", "HeadFrameID" } },
            { "general_rank_list", new[] { GENERAL_ROUNDS_WON, "Level", "RankNobility", "GuildName", "Name" } },
            { "tre_unitescore_list", new[] { "Tre_UnitScore", "GridAmount", "RankNobility", "ExploitCur", "Level", "PlayerCityCounts", "Name" } },
        };

        private HttpListener mRankListener;
        private string mRankAddress;

        /// <summary>
        /// The rank service's address, its listener started on first need.
        /// </summary>
        partial void RankAddress(ref string address)
        {
            lock (mLock)
            {
                if (mRankListener == null)
                {
                    TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                    probe.Start();
                    int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                    probe.Stop();
                    mRankAddress = "http://127.0.0.1:" + port;
                    mRankListener = new HttpListener();
                    mRankListener.Prefixes.Add(mRankAddress + "/");
                    mRankListener.Start();
                    Thread thread = new Thread(ServeRanks);
                    thread.IsBackground = true;
                    thread.Name = "rank";
                    thread.Start();
                }
            }
            address = mRankAddress;
        }

        private void ServeRanks()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = mRankListener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                string body;
                using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                {
                    body = reader.ReadToEnd().TrimEnd('\0', '\r', '\n');
                }
                VarStore request = VarStore.CreateVarStore();
                VarStore answer = null;
                if (TextProtocal.DeocdeMessage(body, ref request) && request.GetCount() > 2)
                {
                    lock (mLock)
                    {
                        answer = AnswerRank(request);
                    }
                }
                string text = string.Empty;
                if (answer == null || !TextProtocal.EncodeMessage(answer, ref text))
                {
                    Console.WriteLine("GameServer: rank request \"" + body + "\" not served");
                    context.Response.StatusCode = 404;
                }
                byte[] data = Encoding.UTF8.GetBytes(text);
                context.Response.ContentLength64 = data.Length;
                context.Response.OutputStream.Write(data, 0, data.Length);
                context.Response.Close();
            }
        }

        private static long RankValue(ServerRole role, string prop)
        {
            if (prop == GENERAL_ROUNDS_WON)
                return ChallengeRound(role) - 1;
            IVar value;
            if (!role.Props.TryGetValue(prop, out value))
                return 0;
            if (value.GetVarType() == VAR_TYPE.VAR_TYPE_INT)
                return value.GetInt();
            if (value.GetVarType() == VAR_TYPE.VAR_TYPE_INT64)
                return value.GetInt64();
            return 0;
        }

        /// <summary>
        /// The list's roles, best first (by the first column, then by name).
        /// </summary>
        private List<ServerRole> Ranked(string[] columns)
        {
            List<ServerRole> roles = new List<ServerRole>();
            foreach (ServerAccount account in mAccounts.Values)
                roles.AddRange(account.Roles);
            roles.Sort((a, b) =>
            {
                int c = RankValue(b, columns[0]).CompareTo(RankValue(a, columns[0]));
                return c != 0 ? c : string.CompareOrdinal(a.Name, b.Name);
            });
            return roles;
        }

        /// <summary>
        /// A list's row: its columns joined by '|'; a text column the role holds empty (an
        /// alliance left) goes as the number it would have with none, as the client drops empty fields.
        /// </summary>
        private static string RankRow(ServerRole role, string[] columns)
        {
            StringBuilder row = new StringBuilder();
            for (int i = 0; i < columns.Length; i++)
            {
                if (i > 0)
                    row.Append('|');
                IVar text;
                if (columns[i] == "Name")
                    row.Append(role.Name);
                else if (role.Props.TryGetValue(columns[i], out text) && (text.GetVarType() == VAR_TYPE.VAR_TYPE_STRING || text.GetVarType() == VAR_TYPE.VAR_TYPE_WIDESTR)
                    && (text.GetVarType() == VAR_TYPE.VAR_TYPE_STRING ? text.GetString() : text.GetWideStr()).Length > 0)
                    row.Append(text.GetVarType() == VAR_TYPE.VAR_TYPE_STRING ? text.GetString() : text.GetWideStr());
                else
                    row.Append(RankValue(role, columns[i]));
            }
            return row.ToString();
        }

        /// <summary>
        /// handler, request, "list:rank id", then: 2 first and last position wanted (answered
        /// 5: the key, first, last, 1, the row count, then uid, row and score each); 3 a uid
        /// (answered 4: the key, uid, 1 and the position, or 0 when not on the list); 4 a uid
        /// (answered 2: the key, uid, 1 and the row, or 0). An unknown list is an empty one.
        /// </summary>
        private VarStore AnswerRank(VarStore request)
        {
            int cmd = request.GetInt(1);
            string key = request.GetString(2);
            string list = key.Split(':')[0];
            string[] columns;
            List<ServerRole> ranked = RankLists.TryGetValue(list, out columns) ? Ranked(columns) : new List<ServerRole>();
            VarStore answer = VarStore.CreateVarStore();
            answer.AddInt(request.GetInt(0));
            switch (cmd)
            {
                case RANK_GET_RANGE:
                    {
                        int first = Math.Max(1, request.GetInt(3));
                        int last = Math.Min(ranked.Count, request.GetInt(4));
                        answer.AddInt(REQ_GET_RANGE);
                        answer.AddString(key);
                        answer.AddInt(request.GetInt(3));
                        answer.AddInt(request.GetInt(4));
                        answer.AddInt(1);
                        answer.AddInt(Math.Max(0, last - first + 1));
                        for (int i = first; i <= last; i++)
                        {
                            ServerRole role = ranked[i - 1];
                            answer.AddString(role.Ident.ToString());
                            answer.AddString(RankRow(role, columns));
                            answer.AddInt64(RankValue(role, columns[0]));
                        }
                    }
                    break;
                case RANK_GET_RANK:
                case RANK_GET_SCORE:
                    {
                        string uid = request.GetString(3);
                        int at = ranked.FindIndex(r => r.Ident.ToString() == uid);
                        answer.AddInt(cmd == RANK_GET_RANK ? REQ_GET_RANK : REQ_GET_SCORE);
                        answer.AddString(key);
                        answer.AddString(uid);
                        answer.AddInt(at >= 0 ? 1 : 0);
                        if (at >= 0 && cmd == RANK_GET_RANK)
                            answer.AddInt(at + 1);
                        else if (at >= 0)
                            answer.AddString(RankRow(ranked[at], columns));
                    }
                    break;
                default:
                    return null;
            }
            return answer;
        }
    }
}
