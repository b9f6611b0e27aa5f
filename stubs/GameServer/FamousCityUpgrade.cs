// Stand-in for the game's server: the famous cities' upgrade (see Program.cs). The upgrade panel of
// a famous city, opened from its tile menu, sends the messages of the main city's upgrade (701 to
// start, 702 to cancel) with the city's tile (two ints) where the main city's upgrade sends its
// uid (a string); it reads no answer: the city's tile, sent again to every client, shows the level.
using System;
using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;

namespace GameServerStandIn
{
    public partial class ServerWorld
    {
        // The upgrades of Config/ExtendsXml/FamousUpgrade.xml: from each level, the world's era it
        // needs and its seconds; the last level goes no further.
        private static readonly Dictionary<int, int[]> FamousUpgrades = new Dictionary<int, int[]>
        {
            { 1, new[] { 0, 600 } },
            { 2, new[] { 1, 1200 } },
        };
        public const int ERROR_FAMOUS_NOT_HELD = 2014;

        // The end of each famous city's running upgrade.
        public readonly Dictionary<FamousCity, long> FamousUpgradeEnds = new Dictionary<FamousCity, long>();

        /// <summary>701 and 702 with a tile go to the famous city there; with a uid, to the main city.</summary>
        private void ServeFamousCityUpgrade()
        {
            Action<GameSession, VarStore> start = mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_ASK_CCG_UPLEVEL];
            Action<GameSession, VarStore> cancel = mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_CANCEL_UPLEVEL];
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_ASK_CCG_UPLEVEL] = (session, args) =>
            {
                if (args.GetVarType(0) == VAR_TYPE.VAR_TYPE_INT)
                    OnFamousUpgrade(session, args.GetInt(0), args.GetInt(1));
                else
                    start(session, args);
            };
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_CANCEL_UPLEVEL] = (session, args) =>
            {
                if (args.GetVarType(0) == VAR_TYPE.VAR_TYPE_INT)
                    OnFamousUpgradeCancel(session, args.GetInt(0), args.GetInt(1));
                else
                    cancel(session, args);
            };
        }

        /// <summary>The famous city at the tile when the role's alliance holds it, or null.</summary>
        private FamousCity HeldFamousCity(GameSession session, int x, int y)
        {
            FamousCity city = FamousCityAt(x, y);
            string alliance = PropString(session.Role, "GuildName");
            if (city == null || alliance.Length == 0 || city.Holder != alliance)
            {
                SendError(session, ERROR_FAMOUS_NOT_HELD);
                return null;
            }
            return city;
        }

        /// <summary>
        /// 701, x, y: a famous city that the role's alliance holds, with no upgrade running, below
        /// the last level and in the era its level needs, is upgraded; at its end the city goes a
        /// level up and its tile is sent to every client.
        /// </summary>
        private void OnFamousUpgrade(GameSession session, int x, int y)
        {
            FamousCity city = HeldFamousCity(session, x, y);
            int[] next;
            if (city == null)
                return;
            if (FamousUpgradeEnds.ContainsKey(city) || !FamousUpgrades.TryGetValue(city.Level, out next) || TrendEra < next[0])
            {
                SendError(session, ERROR_BUILD_BUSY);
                return;
            }
            long end = Now() + next[1];
            FamousUpgradeEnds[city] = end;
            At(end, () =>
            {
                long running;
                if (!FamousUpgradeEnds.TryGetValue(city, out running) || running != end)
                    return;
                FamousUpgradeEnds.Remove(city);
                city.Level++;
                SendCityToAll(city.X, city.Y);
            });
        }

        /// <summary>702, x, y: the running upgrade of a famous city that the role's alliance holds stops.</summary>
        private void OnFamousUpgradeCancel(GameSession session, int x, int y)
        {
            FamousCity city = HeldFamousCity(session, x, y);
            if (city != null && !FamousUpgradeEnds.Remove(city))
                SendError(session, ERROR_BUILD_NOT_RUNNING);
        }
    }
}
