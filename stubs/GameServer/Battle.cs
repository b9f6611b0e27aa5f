// Stand-in for the game's server: the battles its marches fight (see Program.cs). As the game's
// server does, it hands each battle to a client whose battle computer (BattleComputerService)
// said it is free, and takes the result that client's battle engine computed.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.Json;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using SysUtils;

namespace GameServerStandIn
{
    /// <summary>
    /// A battle handed to a client to compute: the march that fights it, the city (or the
    /// barbarian camp) it fights at, and the two sides as the engine takes them.
    /// </summary>
    public class ServerBattle
    {
        public UniqueID Ident;
        public ServerMarch March;
        public ServerWorld.WorldCity Target;
        public ServerWorld.BarbarianCamp Camp;
        public List<ServerViewObj> Defenders = new List<ServerViewObj>();
        public string Attack;
        public string Defend;
    }

    public partial class ServerWorld
    {
        // 205's sub-messages (BattleComputerService.CS_BATTLE) and 305's (SC_BATTLE).
        private const int COMPUTER_FREE = 0;
        private const int COMPUTER_BUSY = 1;
        private const int COMPUTER_RESULT = 2;
        private const int COMPUTER_RESET = 3;
        private const int COMPUTER_REQUEST = 2;
        // The engine's step in milliseconds, and its terrain.
        public const int BATTLE_STEP = 100;
        private const int BATTLE_TERRAIN = 0;
        // ActionID.BAI_BATTLE_INIT, and the teams a side may bring (the report's MAXHEROS).
        private const int BATTLE_INIT = 2;
        private const int MAX_SIDE_TEAMS = 5;
        // ARMY_DYNAMIC_STATUS_FIGHT: an army in a battle.
        public const int ARMY_FIGHTING = 10;

        private readonly HashSet<GameSession> mFreeComputers = new HashSet<GameSession>();
        private readonly Dictionary<string, ServerBattle> mBattles = new Dictionary<string, ServerBattle>();
        private uint mNextBattle = 1;
        private readonly Random mBattleSeeds = new Random(7);

        private void ServeBattle()
        {
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_CLIENTFIGHT] = OnComputer;
        }

        /// <summary>The battles handed out and not yet answered.</summary>
        public int BattlesComputing
        {
            get { lock (mLock) { return mBattles.Count; } }
        }

        /// <summary>
        /// 205: 0 (with the engine's version): the client computes battles; 1: it does not (it is
        /// in a battle of its own); 2 (1, the battle, the result json): a battle's result; 3: the
        /// battle could not be loaded.
        /// </summary>
        private void OnComputer(GameSession session, VarStore args)
        {
            switch (args.GetInt(0))
            {
                case COMPUTER_FREE:
                    mFreeComputers.Add(session);
                    break;
                case COMPUTER_BUSY:
                    mFreeComputers.Remove(session);
                    break;
                case COMPUTER_RESULT:
                    ServerBattle battle;
                    if (mBattles.TryGetValue(args.GetUniqueID(2).ToString(), out battle))
                    {
                        mBattles.Remove(battle.Ident.ToString());
                        Fought(battle, args.GetString(3));
                    }
                    break;
                case COMPUTER_RESET:
                    // The client's engine could not take a battle: those it held are fought here.
                    foreach (ServerBattle failed in new List<ServerBattle>(mBattles.Values))
                    {
                        mBattles.Remove(failed.Ident.ToString());
                        Fought(failed, null);
                    }
                    break;
                default:
                    Console.WriteLine("GameServer: battle computer message " + args.GetInt(0) + " not served");
                    break;
            }
        }

        /// <summary>
        /// The march's army against the formed armies standing in the target role's cities: each
        /// army is a team of the side's json. The battle goes to a free battle computer, the
        /// marching role's own first; with none, the larger side wins.
        /// </summary>
        private void Fight(ServerMarch march, WorldCity target)
        {
            ServerBattle battle = new ServerBattle { Ident = new UniqueID(mNextBattle++, 9), March = march, Target = target };
            foreach (ServerViewObj army in ArmiesOf(target.Owner).Armies)
            {
                if (army.GetString("ChiefUID").Length > 0 && army.GetInt("MoveStatus") == ARMY_IDLE)
                    battle.Defenders.Add(army);
            }
            battle.Attack = SideJson(march.Owner, new List<ServerViewObj> { march.Army });
            battle.Defend = SideJson(target.Owner, battle.Defenders);
            Compute(battle);
        }

        /// <summary>
        /// The battle goes to a free battle computer, the marching role's own first; with none,
        /// it is fought here by the larger side.
        /// </summary>
        private void Compute(ServerBattle battle)
        {
            ServerMarch march = battle.March;
            // The armies of both sides are in the fight until it ends.
            SetArmy(march.Owner, march.Army, "MoveStatus", ARMY_FIGHTING);
            foreach (ServerViewObj army in battle.Defenders)
                SetArmy(battle.Target.Owner, army, "MoveStatus", ARMY_FIGHTING);
            List<GameSession> free = new List<GameSession>(mFreeComputers).FindAll(s => mSessions.Contains(s));
            GameSession computer = free.Find(s => s.Role == march.Owner) ?? (free.Count > 0 ? free[0] : null);
            if (computer == null)
            {
                Fought(battle, null);
                return;
            }
            mBattles[battle.Ident.ToString()] = battle;
            VarStore request = VarStore.CreateVarStore();
            request.AddInt(COMPUTER_REQUEST);
            request.AddUniqueID(battle.Ident);
            request.AddString(battle.Attack);
            request.AddString(battle.Defend);
            request.AddInt(BATTLE_TERRAIN);
            request.AddInt(mBattleSeeds.Next());
            request.AddInt(BATTLE_STEP);
            SendCustom(computer, ServerMsgDefine.SERVER_CUSTOMMSG_CLIENTFIGHT, request);
        }

        /// <summary>
        /// One side's json: a team for each army, its place its index, its chief's config and
        /// troop kind, and the soldiers it leads.
        /// </summary>
        private string SideJson(ServerRole role, List<ServerViewObj> armies)
        {
            StringBuilder json = new StringBuilder("{\"team\":[");
            for (int i = 0; i < armies.Count; i++)
            {
                ServerViewObj chief = HeroesOf(role).FindHero(armies[i].GetString("ChiefUID"));
                json.Append(i == 0 ? "{" : ",{");
                json.Append("\"heroId\":\"").Append(chief == null ? string.Empty : chief.GetString("Config")).Append("\"");
                json.Append(",\"armyPos\":").Append(i);
                json.Append(",\"subSoldierType\":").Append(chief == null ? 0 : chief.GetInt("SoldierType"));
                json.Append(",\"soldierCount\":").Append(armies[i].GetInt("SoldierCountMax"));
                json.Append("}");
            }
            return json.Append("]}").ToString();
        }

        /// <summary>
        /// The flow's opening (BAI_BATTLE_INIT) for each team of a side: its index in the battle
        /// (the attacker's from 0, the defender's from MAX_SIDE_TEAMS), its chief's config, ranks
        /// and level, its soldiers and troop kind, and its station.
        /// </summary>
        private string Flow(ServerRole role, List<ServerViewObj> armies, int first)
        {
            List<string> actions = new List<string>();
            for (int i = 0; i < armies.Count; i++)
            {
                ServerViewObj chief = HeroesOf(role).FindHero(armies[i].GetString("ChiefUID"));
                actions.Add(string.Join(",", BATTLE_INIT, first + i, chief == null ? string.Empty : chief.GetString("Config"), 0, 0,
                    chief == null ? 0 : chief.GetInt("Level"), armies[i].GetInt("SoldierCountMax"), chief == null ? 0 : chief.GetInt("SoldierType"), i));
            }
            return string.Join("#", actions);
        }

        /// <summary>
        /// The battle's end: from the engine's result json (the result, then each side's teams
        /// with their soldiers and losses), or, with none, by the larger side. The report goes to
        /// the marching role, telling of a town it took; a winning side's soldiers left lower the
        /// city's durability (or take the camp), and the march turns home.
        /// </summary>
        private void Fought(ServerBattle battle, string resultJson)
        {
            ServerMarch march = battle.March;
            string enemy = battle.Camp != null ? CAMP_ENEMY : battle.Target.Owner.Name;
            int x = march.To[0], y = march.To[1];
            int result;
            if (string.IsNullOrEmpty(resultJson))
            {
                int defenders = battle.Camp != null ? CampSoldiers(battle.Camp) : 0;
                foreach (ServerViewObj army in battle.Defenders)
                    defenders += army.GetInt("SoldierCountMax");
                result = march.Army.GetInt("SoldierCountMax") > defenders ? FIGHT_WIN : FIGHT_FAILURE;
                AddBattleReport(march.Owner, march.Army, enemy, defenders, x, y, Taken(battle, result));
                // The soldiers that outnumber the defenders fall on the city's walls (CityWar.cs).
                DamageCity(x, y, march.Army.GetInt("SoldierCountMax") - defenders);
            }
            else
            {
                int[] counts = new int[4];
                using (JsonDocument doc = JsonDocument.Parse(resultJson))
                {
                    result = doc.RootElement.GetProperty("result").GetInt32();
                    JsonElement sides = doc.RootElement.GetProperty("army");
                    for (int side = 0; side < 2; side++)
                    {
                        foreach (JsonElement team in sides[side].GetProperty("team").EnumerateArray())
                        {
                            counts[side * 2] += team.GetProperty("soldierCount").GetInt32();
                            counts[side * 2 + 1] += team.GetProperty("loseSoldierCountSum").GetInt32();
                        }
                    }
                }
                string uid = AddBattleReport(march.Owner, march.Army, enemy, counts, result, x, y, resultJson, battle.Attack, battle.Defend, Taken(battle, result));
                // A won battle's surviving soldiers fall on the city's walls (CityWar.cs).
                if (result == FIGHT_WIN)
                    DamageCity(x, y, counts[0] - counts[1]);
                string defence = battle.Camp != null ? CampFlow(battle.Camp) : Flow(battle.Target.Owner, battle.Defenders, MAX_SIDE_TEAMS);
                mReportDetails[uid].Flow = string.Join("#", new[] { Flow(march.Owner, new List<ServerViewObj> { march.Army }, 0), defence }).TrimEnd('#');
            }
            foreach (ServerViewObj army in battle.Defenders)
                SetArmy(battle.Target.Owner, army, "MoveStatus", ARMY_IDLE);
            Return(march);
        }

        /// <summary>
        /// A camp beaten leaves the map before the battle's report is written (Barbarians.cs):
        /// the town it took, or null.
        /// </summary>
        private BarbarianCamp Taken(ServerBattle battle, int result)
        {
            return battle.Camp != null && result == FIGHT_WIN ? CampTaken(battle.March.Owner, battle.Camp) : null;
        }
    }
}
