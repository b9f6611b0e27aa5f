// Stand-in for the game's server: the alliances' buildings and forts on the world map (message
// 303, answered on 403) and what stands in them (message 119, answered on 216).
using System;
using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Service;
using Civilization.Launch.Tools;

namespace GameServerStandIn
{
    /// <summary>A building of an alliance: its type (a city type of the alliance band), tile, name and level.</summary>
    public class ServerAllianceBuild
    {
        public ServerAlliance Alliance;
        public ServerRole Builder;
        public int Type;
        public int X;
        public int Y;
        public string Name;
        public int Level;
    }

    public partial class ServerAlliance
    {
        public readonly List<ServerAllianceBuild> Builds = new List<ServerAllianceBuild>();
    }

    public partial class ServerWorld
    {
        // The right to put up alliance buildings (EAllianceRight.GUILD_AUZ_BUILD_GUILD_BUILD).
        private const int RIGHT_BUILD = 1 << 3;
        // The alliance buildings' band of city types (CityType.CONF_CITY_TYPE_MIN to _ALLIANCE_MAX).
        private const int ALLIANCE_BUILD_FIRST = 101;
        private const int ALLIANCE_BUILD_LAST = 147;
        // The durability a new building is put up with, sent as its build value.
        private const int ALLIANCE_BUILD_VALUE = 100;

        private void ServeAllianceBuild()
        {
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_FORT] = OnFort;
        }

        /// <summary>Every alliance's buildings.</summary>
        public List<ServerAllianceBuild> AllianceBuilds()
        {
            List<ServerAllianceBuild> builds = new List<ServerAllianceBuild>();
            lock (mLock)
            {
                foreach (ServerAlliance alliance in mAlliances.Values)
                    builds.AddRange(alliance.Builds);
            }
            return builds;
        }

        /// <summary>The alliance building whose tile is x, y, or null.</summary>
        public ServerAllianceBuild AllianceBuildAt(int x, int y)
        {
            return AllianceBuilds().Find(b => b.X == x && b.Y == y);
        }

        private void OnFort(GameSession session, VarStore args)
        {
            ServerAlliance own = AllianceOf(session.Role);
            switch (args.GetInt(0))
            {
                case (int)AllianceFortMainPanelService.CS_SUB_MSG.CS_SUB_MSG_BUILD_FORT:
                    BuildForAlliance(session, own, args.GetWideStr(1), args.GetInt(2), args.GetInt(3), args.GetInt(4));
                    break;
                default:
                    Console.WriteLine("GameServer: fort request " + args.GetInt(0) + " not served");
                    break;
            }
        }

        /// <summary>
        /// 303/0 (name, type, x, y): a member with the right to build puts up a building of the
        /// alliance band on a tile whose 3 x 3 block no city, land, personal or alliance building
        /// takes. Every member in the game hears of it on 403/0 (name, x, y, build value, type);
        /// a refused one is left unanswered.
        /// </summary>
        private void BuildForAlliance(GameSession session, ServerAlliance own, string name, int type, int x, int y)
        {
            lock (mLock)
            {
                bool ok = own != null && (PropInt(session.Role, "GuildRight") & RIGHT_BUILD) != 0
                    && type >= ALLIANCE_BUILD_FIRST && type <= ALLIANCE_BUILD_LAST && !string.IsNullOrEmpty(name) && BlockFree(x, y);
                if (!ok)
                {
                    Console.WriteLine("GameServer: alliance building refused at " + x + "," + y);
                    return;
                }
                own.Builds.Add(new ServerAllianceBuild { Alliance = own, Builder = session.Role, Type = type, X = x, Y = y, Name = name, Level = 1 });
                VarStore notice = VarStore.CreateVarStore();
                notice.AddInt((int)AllianceFortMainPanelService.SC_SUB_MSG.SC_SUB_MSG_BUILD_FORT);
                notice.AddWideStr(name);
                notice.AddInt(x);
                notice.AddInt(y);
                notice.AddInt(ALLIANCE_BUILD_VALUE);
                notice.AddInt(type);
                foreach (ServerRole member in own.Members)
                {
                    foreach (GameSession other in SessionsOf(member))
                        SendCustom(other, ServerMsgDefine.SERVER_CUSTOMMSG_FORT, notice);
                }
            }
        }

        /// <summary>The 3 x 3 tiles around x, y hold no city, land, personal or alliance building.</summary>
        private bool BlockFree(int x, int y)
        {
            List<WorldLand> lands = WorldLands();
            List<WorldPersonalBuild> personal = PersonalBuilds();
            List<ServerAllianceBuild> builds = AllianceBuilds();
            for (int i = x - 1; i <= x + 1; i++)
            {
                for (int j = y - 1; j <= y + 1; j++)
                {
                    if (TileOwner(i, j) != null || lands.Exists(l => l.X == i && l.Y == j) || personal.Exists(b => b.X == i && b.Y == j)
                        || builds.Exists(b => Math.Abs(b.X - i) <= 1 && Math.Abs(b.Y - j) <= 1))
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The alliance buildings in a range of 1200: each one's tile, its alliance's index among
        /// the message's alliances, type, level, durability %, name, build end and armies building.
        /// </summary>
        private static void AddAllianceBuilding(VarStore answer, ServerAllianceBuild build, List<string> alliances)
        {
            answer.AddInt((int)MathTools.SpellInt((ushort)build.X, (ushort)build.Y));
            answer.AddInt(alliances.IndexOf(build.Alliance.Name) + 1);
            answer.AddInt(build.Type);
            answer.AddInt(build.Level);
            answer.AddInt(100);
            answer.AddWideStr(build.Name);
            answer.AddInt64(0);
            answer.AddInt(0);
        }
    }
}
