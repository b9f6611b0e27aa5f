// Stand-in for the game's server: war on the world's cities (see Program.cs): each city's
// durability, its peace shield and the forced declarations on it, as the tile menus of the map ask
// for them on the map message (101) and read them back in the map's grids and tile details.
using System;
using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.GameLogic;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.UI;
using Civilization.Launch.Tools;

namespace GameServerStandIn
{
    public partial class ServerWorld
    {
        /// <summary>
        /// The war state of one city: its durability, its peace shield (kind, end, and the end of
        /// the cooldown before another can be raised) and the forced declaration on it (its end
        /// and the alliance that made it).
        /// </summary>
        public class CityWarState
        {
            public int Durability = CITY_DURABILITY;
            public WorldBuildInfo.AvoidWarState Shield = WorldBuildInfo.AvoidWarState.AVOID_WAR_NULL;
            public long ShieldEnd;
            public long ShieldCooldownEnd;
            public long DeclareEnd;
            public string DeclaredBy = string.Empty;

            public bool Shielded(long now)
            {
                return ShieldEnd > now && Shield != WorldBuildInfo.AvoidWarState.AVOID_WAR_NULL;
            }

            public bool Declared(long now)
            {
                return DeclareEnd > now;
            }
        }

        // A city's durability when whole.
        public const int CITY_DURABILITY = 10000;
        // A raised peace shield lasts 4 hours; another can be raised 8 hours after one ends.
        public const int SHIELD_SECONDS = 4 * 3600;
        public const int SHIELD_COOLDOWN_SECONDS = 8 * 3600;
        // A forced declaration lasts 2 hours and costs (made or cancelled) this many alliance
        // orders from the bag of the member who makes it.
        public const int DECLARE_SECONDS = 2 * 3600;
        public const int DECLARE_ORDER_COST = 2;
        public const string ALLIANCE_ORDER_ITEM = "AllianceOrder";

        // The cities' war states by packed tile; a city without one is whole and at peace.
        private readonly Dictionary<uint, CityWarState> mCityWar = new Dictionary<uint, CityWarState>();

        /// <summary>The war state of the city on a tile, made whole at the first ask.</summary>
        public CityWarState CityWar(int x, int y)
        {
            lock (mLock)
            {
                uint key = MathTools.SpellInt((ushort)x, (ushort)y);
                CityWarState state;
                if (!mCityWar.TryGetValue(key, out state))
                {
                    state = new CityWarState();
                    mCityWar[key] = state;
                }
                return state;
            }
        }

        /// <summary>
        /// A city takes damage in war: its durability falls by the amount, to 0 at least; a city
        /// behind a peace shield takes none. Every client in the world is sent the city's tile, and
        /// the alliances at war over it their scores.
        /// Returns whether it fell.
        /// </summary>
        public bool DamageCity(int x, int y, int amount)
        {
            lock (mLock)
            {
                CityWarState state = CityWar(x, y);
                if (amount <= 0 || state.Shielded(Now()) || WorldCities().Find(c => c.X == x && c.Y == y) == null)
                    return false;
                state.Durability = Math.Max(0, state.Durability - amount);
                foreach (GameSession session in mSessions)
                    if (session.Role != null)
                        SendGrids(session, x, y, 1, 1);
                CityWarScored(x, y);
                return true;
            }
        }

        /// <summary>The city's durability in hundredths of the whole, as the map's grids carry it.</summary>
        private int DurabilityPercent(int x, int y)
        {
            return CityWar(x, y).Durability * 100 / CITY_DURABILITY;
        }

        /// <summary>
        /// The map message's war requests (101): 13 (x, y) raises the peace shield over an own
        /// city, 21 (x, y) over each of the role's cities, 14 (x, y) takes it down; 25 (x, y) asks
        /// whether the city can be declared on, 23 (x, y) declares, 24 (x, y) cancels the
        /// declaration. False for a request of another kind.
        /// </summary>
        private bool CityWarMap(GameSession session, VarStore args)
        {
            int x = args.GetInt(1);
            int y = args.GetInt(2);
            switch (args.GetInt(0))
            {
                case WorldSceneService.CS_SUB_MSG_INIT_AVOID_WAR:
                    RaiseShield(session, x, y);
                    break;
                case WorldSceneService.CS_SUB_MSG_INIT_ALL_AVOID_WAR:
                    foreach (WorldCity city in WorldCities().FindAll(c => c.Owner == session.Role))
                        RaiseShield(session, city.X, city.Y);
                    break;
                case WorldSceneService.CS_SUB_MSG_CANCEL_INIT_AVOID_WAR:
                    DropShield(session, x, y);
                    break;
                case WorldSceneService.CS_SUB_MSG_FORCEFULLY_DECLARE_QUERY:
                    SendDeclareState(session, x, y);
                    break;
                case WorldSceneService.CS_SUB_MSG_FORCEFULLY_DECLARE:
                case WorldSceneService.CS_SUB_MSG_FORCEFULLY_DECLARE_CANCEL:
                    Declare(session, x, y, args.GetInt(0) == WorldSceneService.CS_SUB_MSG_FORCEFULLY_DECLARE);
                    break;
                default:
                    return false;
            }
            return true;
        }

        private WorldCity OwnCity(GameSession session, int x, int y)
        {
            return WorldCities().Find(c => c.X == x && c.Y == y && c.Owner == session.Role);
        }

        /// <summary>
        /// A shield is raised over an own city that has none and whose cooldown is over; the city's
        /// tile and details go back to the client.
        /// </summary>
        private void RaiseShield(GameSession session, int x, int y)
        {
            CityWarState state = CityWar(x, y);
            long now = Now();
            if (OwnCity(session, x, y) == null || state.Shielded(now) || state.ShieldCooldownEnd > now)
                return;
            state.Shield = WorldBuildInfo.AvoidWarState.AVOID_WAR_MANUAL;
            state.ShieldEnd = now + SHIELD_SECONDS;
            state.ShieldCooldownEnd = state.ShieldEnd + SHIELD_COOLDOWN_SECONDS;
            SendCityTile(session, x, y);
        }

        /// <summary>A raised shield over an own city is taken down; the cooldown runs from now.</summary>
        private void DropShield(GameSession session, int x, int y)
        {
            CityWarState state = CityWar(x, y);
            long now = Now();
            if (OwnCity(session, x, y) == null || !state.Shielded(now))
                return;
            state.Shield = WorldBuildInfo.AvoidWarState.AVOID_WAR_NULL;
            state.ShieldEnd = now;
            state.ShieldCooldownEnd = now + SHIELD_COOLDOWN_SECONDS;
            SendCityTile(session, x, y);
        }

        private void SendCityTile(GameSession session, int x, int y)
        {
            SendGrids(session, x, y, 1, 1);
            SendGridInfo(session, x, y);
        }

        private int AllianceOrders(ServerRole role)
        {
            ServerViewObj item = HeroesOf(role).Items.Find(i => i.GetString("Config") == ALLIANCE_ORDER_ITEM);
            return item != null ? item.GetInt("Amount") : 0;
        }

        /// <summary>
        /// What the role may do about a city: declare (OK) on a city of its own or of a member of
        /// its alliance that no declaration holds, cancel (Cancel) its alliance's declaration, else
        /// nothing (Unable). Only a member with the right to handle the alliance's relations may.
        /// </summary>
        private CityDeclareEnum DeclareState(ServerRole role, int x, int y)
        {
            string alliance = PropString(role, "GuildName");
            int right = 1 << (int)RolePropertyManager.EAllianceRight.GUILD_AUZ_HANDLE_RELATIONSHIP;
            WorldCity city = WorldCities().Find(c => c.X == x && c.Y == y);
            if (city == null || alliance.Length == 0 || (PropInt(role, "GuildRight") & right) == 0
                || (city.Owner != role && PropString(city.Owner, "GuildName") != alliance))
                return CityDeclareEnum.Unable;
            CityWarState state = CityWar(x, y);
            if (!state.Declared(Now()))
                return CityDeclareEnum.OK;
            return state.DeclaredBy == alliance ? CityDeclareEnum.Cancel : CityDeclareEnum.Unable;
        }

        /// <summary>
        /// 201 [25, x, y, state, server time, the orders it costs, the orders the role holds].
        /// </summary>
        private void SendDeclareState(GameSession session, int x, int y)
        {
            VarStore answer = VarStore.CreateVarStore();
            answer.AddInt(WorldSceneService.SC_SUB_MSG_FORCEFULLY_DECLARE_QUERY);
            answer.AddInt(x);
            answer.AddInt(y);
            answer.AddInt((int)DeclareState(session.Role, x, y));
            answer.AddInt64(Now());
            answer.AddInt(DECLARE_ORDER_COST);
            answer.AddInt(AllianceOrders(session.Role));
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_MAP, answer);
        }

        /// <summary>
        /// A declaration made or cancelled as the city's state allows, when the role holds the
        /// orders it costs; they leave its bag. The city's tile and its new state go back.
        /// </summary>
        private void Declare(GameSession session, int x, int y, bool declare)
        {
            CityDeclareEnum allowed = declare ? CityDeclareEnum.OK : CityDeclareEnum.Cancel;
            if (DeclareState(session.Role, x, y) != allowed || AllianceOrders(session.Role) < DECLARE_ORDER_COST)
                return;
            ServerHeroes heroes = HeroesOf(session.Role);
            SpendItem(session, heroes, heroes.Items.Find(i => i.GetString("Config") == ALLIANCE_ORDER_ITEM), DECLARE_ORDER_COST);
            CityWarState state = CityWar(x, y);
            state.DeclareEnd = declare ? Now() + DECLARE_SECONDS : 0;
            state.DeclaredBy = declare ? PropString(session.Role, "GuildName") : string.Empty;
            SendGrids(session, x, y, 1, 1);
            SendDeclareState(session, x, y);
        }

        /// <summary>Makes the alliance orders in a role's bag that many, as the alliance hands them out.</summary>
        public void SetAllianceOrders(ServerRole role, int amount)
        {
            lock (mLock)
            {
                GameSession session = mSessions.Find(s => s.Role == role);
                if (session == null)
                    return;
                ServerHeroes heroes = HeroesOf(role);
                ServerViewObj item = heroes.Items.Find(i => i.GetString("Config") == ALLIANCE_ORDER_ITEM);
                int held = item != null ? item.GetInt("Amount") : 0;
                if (amount > held)
                    GiveItem(session, ALLIANCE_ORDER_ITEM, amount - held);
                else if (amount < held)
                    SpendItem(session, heroes, item, held - amount);
            }
        }
    }
}
