// Stand-in for the game's server: the city wars between alliances that the world's trend sets
// (see Program.cs), scored by the damage each side's city has taken, as the HUD's war bar and the
// ruins battle data read them (328/422).
using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Service;

namespace GameServerStandIn
{
    public partial class ServerWorld
    {
        /// <summary>
        /// A city war: two alliances, each fighting for its city. A side scores the durability the
        /// other side's city has lost.
        /// </summary>
        public class CityWarMatch
        {
            public readonly string[] Alliance = new string[2];
            public readonly int[] X = new int[2];
            public readonly int[] Y = new int[2];
        }

        private readonly List<CityWarMatch> mCityWarMatches = new List<CityWarMatch>();

        partial void ServeRuins()
        {
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_SCITY_WAR] = OnCityWarQuery;
            ServeFamousCities();
        }

        /// <summary>
        /// Two alliances go to war over their cities; their members online are told.
        /// </summary>
        public CityWarMatch StartCityWar(string alliance, int x, int y, string enemy, int enemyX, int enemyY)
        {
            lock (mLock)
            {
                CityWarMatch match = new CityWarMatch();
                match.Alliance[0] = alliance;
                match.X[0] = x;
                match.Y[0] = y;
                match.Alliance[1] = enemy;
                match.X[1] = enemyX;
                match.Y[1] = enemyY;
                mCityWarMatches.Add(match);
                TellCityWar(match);
                return match;
            }
        }

        /// <summary>The war is over; its members online are told.</summary>
        public void EndCityWar(CityWarMatch match)
        {
            lock (mLock)
            {
                mCityWarMatches.Remove(match);
                TellCityWar(match);
            }
        }

        /// <summary>A side's score: the durability the other side's city has lost.</summary>
        public int CityWarScore(CityWarMatch match, int side)
        {
            return CITY_DURABILITY - CityWar(match.X[1 - side], match.Y[1 - side]).Durability;
        }

        /// <summary>A city's durability has changed: the wars it is fought in are told.</summary>
        private void CityWarScored(int x, int y)
        {
            foreach (CityWarMatch match in mCityWarMatches.FindAll(m => (m.X[0] == x && m.Y[0] == y) || (m.X[1] == x && m.Y[1] == y)))
                TellCityWar(match);
        }

        private void TellCityWar(CityWarMatch match)
        {
            foreach (GameSession session in mSessions)
            {
                if (session.Role == null)
                    continue;
                string alliance = PropString(session.Role, "GuildName");
                if (alliance.Length > 0 && (alliance == match.Alliance[0] || alliance == match.Alliance[1]))
                    SendCityWar(session);
            }
        }

        private CityWarMatch MatchOf(ServerRole role, out int side)
        {
            string alliance = PropString(role, "GuildName");
            side = 0;
            CityWarMatch match = alliance.Length == 0 ? null : mCityWarMatches.Find(m => m.Alliance[0] == alliance || m.Alliance[1] == alliance);
            if (match != null && match.Alliance[1] == alliance)
                side = 1;
            return match;
        }

        /// <summary>
        /// 422 [0, 1, own alliance, own city (packed tile), own score, enemy, enemy's city, enemy's
        /// score] while the role's alliance is at war, else [0, 0].
        /// </summary>
        private void SendCityWar(GameSession session)
        {
            int side;
            CityWarMatch match = MatchOf(session.Role, out side);
            VarStore answer = VarStore.CreateVarStore();
            answer.AddInt((int)RuinsBattleDataService.S2CSW_QUERY.S2CSW_QUERY);
            answer.AddInt(match != null ? 1 : 0);
            if (match != null)
            {
                foreach (int s in new[] { side, 1 - side })
                {
                    answer.AddWideStr(match.Alliance[s]);
                    answer.AddInt((int)Civilization.Launch.Tools.MathTools.SpellInt((ushort)match.X[s], (ushort)match.Y[s]));
                    answer.AddInt(CityWarScore(match, s));
                }
            }
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_SCITY_WAR, answer);
        }

        /// <summary>
        /// 328 [sub]: 0 the city war of the role's alliance; 1 the score of its side (0 out of war);
        /// 2 the role's own exploits, none kept here; 3 the war for the nation's capital, which
        /// this world does not hold.
        /// </summary>
        private void OnCityWarQuery(GameSession session, VarStore args)
        {
            int sub = args.GetInt(0);
            if (sub == (int)RuinsBattleDataService.S2CSW_QUERY.S2CSW_QUERY)
            {
                SendCityWar(session);
                return;
            }
            VarStore answer = VarStore.CreateVarStore();
            answer.AddInt(sub);
            int side;
            CityWarMatch match = MatchOf(session.Role, out side);
            switch ((RuinsBattleDataService.S2CSW_QUERY)sub)
            {
                case RuinsBattleDataService.S2CSW_QUERY.S2CSW_QUERY_PLAYER_POINT:
                    answer.AddInt(match != null ? CityWarScore(match, side) : 0);
                    break;
                case RuinsBattleDataService.S2CSW_QUERY.S2CSW_QUERY_PLAYER_POINT_2:
                case RuinsBattleDataService.S2CSW_QUERY.S2CSW_QUERY_DECL:
                    answer.AddInt(0);
                    break;
                default:
                    System.Console.WriteLine("GameServer: city war query " + sub + " not served");
                    return;
            }
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_SCITY_WAR, answer);
        }
    }
}
