// Stand-in for the game's server: the activity hall's daily world treasures (see Program.cs). A
// refresh (134, free once a day, then once for copper) lays the role's small treasures on free
// tiles around its main city, which the map's grids carry as tiles with a treasure box
// (Config/Xml/DynamicResType.json), a tap on one shows, and a march that reaches one takes.
using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.GameLogic;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.UI;

namespace GameServerStandIn
{
    public partial class ServerWorld
    {
        /// <summary>A small treasure on a tile: its resource (a treasure box) and level.</summary>
        public class SmallTreasure
        {
            public int X;
            public int Y;
            public int ResId;
            public int Level;
        }

        // The treasure box laid (ResourcesBlock's row 2001), how many a refresh lays, and the
        // paid refresh's cost (game config TreasureAcivityCost: copper, 1000).
        public const int SMALL_TREASURE_RES = 20;
        public const int SMALL_TREASURES_LAID = 3;
        public const int DAILY_TREASURE_COST = 1000;
        // The item a small treasure gives its taker (the box's drop group and item group 2001 in
        // Config/ExtendsXml/DropGroupConf.xml and ItemGroupConf.xml).
        public const string SMALL_TREASURE_REWARD = "Exp1001";

        // Each role's small treasures, as its last refresh laid them.
        public readonly Dictionary<ServerRole, List<SmallTreasure>> SmallTreasures = new Dictionary<ServerRole, List<SmallTreasure>>();

        private void ServeDailyTreasures()
        {
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_PLAYER_RES] = OnDailyTreasureRefresh;
        }

        /// <summary>
        /// 134 [1] the free refresh, while the role's refreshes today (PlayerResCount) are none;
        /// [2] the paid one, after the free, for its copper. The role's treasures are laid anew,
        /// its count goes up, and it is answered 229 [the same sub] and the map's tiles there.
        /// </summary>
        private void OnDailyTreasureRefresh(GameSession session, VarStore args)
        {
            ServerRole role = session.Role;
            int sub = args.GetInt(0);
            int count = PropInt(role, "PlayerResCount");
            WorldCity main = WorldCities().Find(c => c.Owner == role && c.Main);
            if (main == null || (sub == (int)SubTreasurePart.C2S_RESET.CS_SUB_MSG_FREE_RESET ? count != (int)SubTreasurePart.FreshCount.CanFree
                    : sub != (int)SubTreasurePart.C2S_RESET.CS_SUB_MSG_RESET || count != (int)SubTreasurePart.FreshCount.CanCost
                    || !PayCapital(role, (int)CapitalType.CAPITAL_COPPRE, DAILY_TREASURE_COST)))
                return;
            List<SmallTreasure> laid = new List<SmallTreasure>();
            for (int i = 1; laid.Count < SMALL_TREASURES_LAID; i++)
            {
                int x = main.X - 3 * i;
                int y = main.Y - 3;
                if (TileOwner(x, y) == null && !Treasures.Exists(t => t.X == x && t.Y == y))
                    laid.Add(new SmallTreasure { X = x, Y = y, ResId = SMALL_TREASURE_RES, Level = 1 });
            }
            SmallTreasures[role] = laid;
            SetRoleProp(role, "PlayerResCount", VAR_TYPE.VAR_TYPE_INT, count + 1);
            VarStore answer = VarStore.CreateVarStore();
            answer.AddInt(sub);
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_PLAYER_RES, answer);
            SendGrids(session, main.X - 3 * SMALL_TREASURES_LAID, main.Y - 3, 6 * SMALL_TREASURES_LAID, 1);
        }

        /// <summary>A new day: the role's refreshes start again from the free one.</summary>
        public void NewTreasureDay(ServerRole role)
        {
            lock (mLock)
            {
                SetRoleProp(role, "PlayerResCount", VAR_TYPE.VAR_TYPE_INT, (int)SubTreasurePart.FreshCount.CanFree);
            }
        }

        /// <summary>
        /// A march that reaches one of its role's small treasures takes it: the treasure leaves
        /// the map, its item is the role's, and the role is told of the win (312 [win, x, y, box,
        /// level, city, hero]).
        /// False when no treasure of the role lies there.
        /// </summary>
        private bool TakeSmallTreasure(ServerMarch march)
        {
            List<SmallTreasure> laid;
            SmallTreasure treasure = SmallTreasures.TryGetValue(march.Owner, out laid) ? laid.Find(t => t.X == march.To[0] && t.Y == march.To[1]) : null;
            if (treasure == null)
                return false;
            laid.Remove(treasure);
            List<GameSession> sessions = SessionsOf(march.Owner);
            if (sessions.Count > 0)
                GiveItem(sessions[0], SMALL_TREASURE_REWARD, 1);
            foreach (GameSession session in sessions)
            {
                VarStore won = VarStore.CreateVarStore();
                won.AddInt((int)FightResultType.Win);
                won.AddInt(treasure.X);
                won.AddInt(treasure.Y);
                won.AddInt(treasure.ResId);
                won.AddInt(treasure.Level);
                won.AddString(string.Empty);
                won.AddString(string.Empty);
                SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_DYNAMIC_RES_BATTLE_RESULT, won);
                SendGrids(session, treasure.X, treasure.Y, 1, 1);
            }
            return true;
        }

        /// <summary>The role's small treasures in a range of tiles, as the map's grids carry them.</summary>
        private List<SmallTreasure> SmallTreasuresIn(ServerRole role, int left, int top, int right, int bottom)
        {
            List<SmallTreasure> laid;
            if (role == null || !SmallTreasures.TryGetValue(role, out laid))
                return new List<SmallTreasure>();
            return laid.FindAll(t => t.X >= left && t.X <= right && t.Y >= top && t.Y <= bottom);
        }
    }
}
