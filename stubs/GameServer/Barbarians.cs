// Stand-in for the game's server: the barbarian camps on the world map, one a province beside its
// cities, shown to the clients as towns that no role holds, and the towns they hold (Towns.cs); a
// march that reaches one fights its barbarians and, winning, takes it.
using System;
using System.Collections.Generic;
using Civilization.GameLogic.Scene.World;
using Civilization.Launch.Tools;
using SysUtils;

namespace GameServerStandIn
{
    public partial class ServerWorld
    {
        /// <summary>A barbarian camp: its id, tile and level, and the name of the town it holds, or null.</summary>
        public class BarbarianCamp
        {
            public int Id;
            public int X;
            public int Y;
            public int Level;
            public string Town;
        }

        // Where a province's camp stands from the province's centre: east of the rows of its
        // cities (eight a row, CITY_SPACING apart) and above them, inside the province's area
        // (TileMap/TileMapData.txt: 40 tiles wide from 10 west of the centre), where marches reach.
        public const int CAMP_OFFSET_X = 26;
        public const int CAMP_OFFSET_Y = -6;

        private List<BarbarianCamp> mBarbarianCamps;

        /// <summary>The camps that stand on the map, one a province at first.</summary>
        public List<BarbarianCamp> BarbarianCamps
        {
            get
            {
                lock (mLock)
                {
                    if (mBarbarianCamps == null)
                    {
                        mBarbarianCamps = new List<BarbarianCamp>();
                        foreach (ServerProvince province in Provinces)
                        {
                            mBarbarianCamps.Add(new BarbarianCamp { Id = province.Id, X = province.CenterX + CAMP_OFFSET_X, Y = province.CenterY + CAMP_OFFSET_Y, Level = province.Id % 1000 });
                            mBarbarianCamps.AddRange(Towns(province));
                        }
                    }
                    return mBarbarianCamps;
                }
            }
        }

        /// <summary>The camp on the tile, or null.</summary>
        public BarbarianCamp FindBarbarianCamp(int x, int y)
        {
            lock (mLock)
                return BarbarianCamps.Find(c => c.X == x && c.Y == y);
        }

        /// <summary>
        /// A march of the role's has reached the tile: the camp there is beaten and leaves the map.
        /// False when no camp stands there.
        /// </summary>
        public bool TakeBarbarianCamp(ServerRole role, int x, int y)
        {
            lock (mLock)
            {
                BarbarianCamp camp = FindBarbarianCamp(x, y);
                if (role == null || camp == null)
                    return false;
                BarbarianCamps.Remove(camp);
                Console.WriteLine("GameServer: " + role.Name + " takes the barbarian camp at " + x + "," + y);
                return true;
            }
        }

        // A camp's barbarians: one team of its level's soldiers led by an NPC hero, and the name its
        // battle reports give the enemy.
        public const int CAMP_SOLDIERS_A_LEVEL = 30;
        private const string CAMP_HERO = "Hero1002";
        public const string CAMP_ENEMY = "Npc_Barbarian";

        private static int CampSoldiers(BarbarianCamp camp)
        {
            return CAMP_SOLDIERS_A_LEVEL * Math.Max(1, camp.Level);
        }

        /// <summary>
        /// A march reaches a camp: its army against the camp's barbarians, computed as any battle
        /// is (Battle.cs).
        /// </summary>
        private void FightCamp(ServerMarch march, BarbarianCamp camp)
        {
            ServerBattle battle = new ServerBattle { Ident = new UniqueID(mNextBattle++, 9), March = march, Camp = camp };
            battle.Attack = SideJson(march.Owner, new List<ServerViewObj> { march.Army });
            battle.Defend = "{\"team\":[{\"heroId\":\"" + CAMP_HERO + "\",\"armyPos\":0,\"subSoldierType\":0,\"soldierCount\":" + CampSoldiers(camp) + "}]}";
            Compute(battle);
        }

        /// <summary>The flow's opening (BAI_BATTLE_INIT) of the camp's team.</summary>
        private static string CampFlow(BarbarianCamp camp)
        {
            return string.Join(",", BATTLE_INIT, MAX_SIDE_TEAMS, CAMP_HERO, 0, 0, camp.Level, CampSoldiers(camp), 0, 0);
        }

        /// <summary>
        /// The camp, beaten by the role's march, leaves the map, and a town becomes a city of the
        /// role's (Towns.cs): the clients are sent its tile. Returns the town taken, or null.
        /// </summary>
        private BarbarianCamp CampTaken(ServerRole role, BarbarianCamp camp)
        {
            if (!TakeBarbarianCamp(role, camp.X, camp.Y))
                return null;
            bool town = camp.Town != null && TownTaken(role, camp);
            foreach (GameSession session in mSessions)
                if (session.Role != null)
                    SendGrids(session, camp.X, camp.Y, 1, 1);
            return town ? camp : null;
        }

        private List<BarbarianCamp> BarbarianCampsIn(int left, int top, int right, int bottom)
        {
            lock (mLock)
                return BarbarianCamps.FindAll(c => c.X >= left && c.X <= right && c.Y >= top && c.Y <= bottom);
        }

        /// <summary>
        /// 1200's building of a camp: tile, no player, a town's type (a held town's own), level, no
        /// sort, style, durability %, the town's name, no declaration, peace or abandon time.
        /// </summary>
        private static void AddCampBuilding(Civilization.Core.Var.VarStore answer, BarbarianCamp camp)
        {
            answer.AddInt((int)MathTools.SpellInt((ushort)camp.X, (ushort)camp.Y));
            answer.AddInt(0);
            answer.AddInt((int)(camp.Town != null ? TOWN_TYPE : CityType.CONF_CITY_TYPE_C_0));
            answer.AddInt(camp.Level);
            answer.AddInt((int)WorldBuildInfo.eCitySort.None);
            answer.AddInt(0);
            answer.AddInt(100);
            answer.AddWideStr(camp.Town ?? string.Empty);
            answer.AddInt64(0);
            answer.AddInt(0);
            answer.AddInt64(0);
            answer.AddInt64(0);
        }
    }
}
