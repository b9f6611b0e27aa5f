// Stand-in for the game's server: the bridges of the world map (see Program.cs). A bridge stands on
// its own area of the map (src/Resources/TileMap/TileMapData.txt), shown to the clients as a
// building; the role whose march takes its tile holds it, and only the holder and its alliance
// may march over its area (114 asks for the bridges, 211 tells of them).
using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Scene.World;
using Civilization.Launch.Tools;

namespace GameServerStandIn
{
    public partial class ServerWorld
    {
        /// <summary>A bridge: its area, tile, level and holder (null for none).</summary>
        public class WorldBridge
        {
            public int Area;
            public int X;
            public int Y;
            public int Level;
            public ServerRole Owner;
        }

        // 114's and 211's sub-messages (BridgePierService): the bridges asked for and listed, one
        // bridge's change.
        private const int LINK_QUERY = 0;
        private const int LINK_UPDATE = 1;

        /// <summary>The bridge between the first two regions, on area 14's centre.</summary>
        public readonly List<WorldBridge> Bridges = new List<WorldBridge> { new WorldBridge { Area = 14, X = 390, Y = 290, Level = 1 } };

        private void ServeBridges()
        {
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_LINK] = OnLink;
        }

        /// <summary>114/0: 211/0, the count of bridges, then each one's link.</summary>
        private void OnLink(GameSession session, VarStore args)
        {
            if (args.GetInt(0) != LINK_QUERY)
            {
                System.Console.WriteLine("GameServer: link sub-message " + args.GetInt(0) + " not served");
                return;
            }
            VarStore answer = VarStore.CreateVarStore();
            answer.AddInt(LINK_QUERY);
            lock (mLock)
            {
                answer.AddInt(Bridges.Count);
                foreach (WorldBridge bridge in Bridges)
                    AddLink(answer, bridge);
            }
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_LINK, answer);
        }

        /// <summary>A bridge's link: level, area, holder's uid and alliance name (empty for none).</summary>
        private void AddLink(VarStore answer, WorldBridge bridge)
        {
            answer.AddInt(bridge.Level);
            answer.AddInt(bridge.Area);
            answer.AddString(bridge.Owner != null ? bridge.Owner.Ident.ToString() : string.Empty);
            answer.AddWideStr(bridge.Owner != null ? PropString(bridge.Owner, "GuildName") : string.Empty);
        }

        /// <summary>
        /// The role takes the bridge on the tile: every client is told (211/1) and shown the tile
        /// again. False when no bridge stands there or the role holds it already.
        /// </summary>
        public bool TakeBridge(ServerRole role, int x, int y)
        {
            lock (mLock)
            {
                WorldBridge bridge = Bridges.Find(b => b.X == x && b.Y == y);
                if (role == null || bridge == null || bridge.Owner == role)
                    return false;
                bridge.Owner = role;
                VarStore update = VarStore.CreateVarStore();
                update.AddInt(LINK_UPDATE);
                AddLink(update, bridge);
                foreach (GameSession session in mSessions)
                {
                    if (session.Role == null)
                        continue;
                    SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_LINK, update);
                    SendGrids(session, x, y, 1, 1);
                }
                return true;
            }
        }

        private List<WorldBridge> BridgesIn(int left, int top, int right, int bottom)
        {
            lock (mLock)
                return Bridges.FindAll(b => b.X >= left && b.X <= right && b.Y >= top && b.Y <= bottom);
        }

        /// <summary>
        /// 1200's building of a bridge: tile, its holder's index among the range's players, the
        /// bridge's type, level, no sort or style, whole durability, no name, declaration, peace or
        /// abandon time.
        /// </summary>
        private static void AddBridgeBuilding(VarStore answer, WorldBridge bridge, int player)
        {
            answer.AddInt((int)MathTools.SpellInt((ushort)bridge.X, (ushort)bridge.Y));
            answer.AddInt(player);
            answer.AddInt((int)CityType.CONF_CITY_TYPE_BRIDGE);
            answer.AddInt(bridge.Level);
            answer.AddInt((int)WorldBuildInfo.eCitySort.None);
            answer.AddInt(0);
            answer.AddInt(100);
            answer.AddWideStr(string.Empty);
            answer.AddInt64(0);
            answer.AddInt(0);
            answer.AddInt64(0);
            answer.AddInt64(0);
        }
    }
}
