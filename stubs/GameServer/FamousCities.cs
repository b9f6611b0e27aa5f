// Stand-in for the game's server: the world's famous cities (see Program.cs), the S-type cities
// that stand at the centres of the S areas of the map's data (src/Resources/TileMap/TileMapData.txt).
// An alliance holds one or none, and takes it by marches that break its walls; another alliance
// that is a kingdom declares war on it from the city's tile menu (the alliance message 301: 67
// asks the declaration's conditions, 68 declares, answered on 401/78) with an attack stratagem,
// and the holder sets the city's defence stratagem (321, answered on 414).
using System;
using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.GameLogic;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.Service;
using Civilization.Launch.Tools;

namespace GameServerStandIn
{
    public partial class ServerWorld
    {
        /// <summary>
        /// A famous city: its tile, level and name, the provinces beside its area, the alliance
        /// holding it and the stratagems set on it (the holder's defence, the declarer's attack).
        /// Its durability, peace shield and declaration are its CityWar state.
        /// </summary>
        public class FamousCity
        {
            public int X;
            public int Y;
            public int Level;
            public string Name;
            public int[] Neighbours;
            public string Holder = string.Empty;
            public readonly List<Stratagem> Stratagems = new List<Stratagem>();
        }

        /// <summary>A stratagem set on a city: its row of WarStratagem (0 drawn at random), who set it and when.</summary>
        public class Stratagem
        {
            public int Id;
            public bool Random;
            public string Alliance;
            public bool Attack;
            public long Begin;
        }

        // The famous cities: the S area of the map's data (area 13, beside the provinces 1001 and 1002).
        public readonly List<FamousCity> FamousCities = new List<FamousCity>
        {
            new FamousCity { X = 250, Y = 215, Level = 1, Name = "FamousCity_1", Neighbours = new[] { 1001, 1002 } },
        };

        // A war declared on a famous city lasts a day; the stratagems' state as 414 carries it.
        public const int FAMOUS_DECLARE_SECONDS = 24 * 3600;
        private const int STRATAGEM_SET = 1;
        // The sub-messages of 321: the declarer's attack stratagem, the holder's defence, a query.
        private const int STRATAGEM_ATTACK = 0;
        private const int STRATAGEM_DEFENCE = 1;
        private const int STRATAGEM_QUERY = 2;
        private const int GUILD_DECLARE_CONDITION = (int)AllianceService.CS_SUB_MSG.CS_GUILD_REQUEST_PVP_CONDITION;
        private const int GUILD_DECLARE = (int)AllianceService.CS_SUB_MSG.CS_GUILD_REQUEST_PVP_START;

        /// <summary>
        /// The stratagems' message, and the declarations on famous cities ahead of the rest of the
        /// alliance message (registered before this).
        /// </summary>
        private void ServeFamousCities()
        {
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_WAR_STRATAGEM] = OnStratagem;
            ServeFamousCityUpgrade();
            ServeFamousCityPasses();
            Action<GameSession, VarStore> alliance = mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_GUILD];
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_GUILD] = (session, args) =>
            {
                if (!OnFamousCityDeclare(session, AllianceOf(session.Role), args))
                    alliance(session, args);
            };
        }

        public FamousCity FamousCityAt(int x, int y)
        {
            return FamousCities.Find(c => c.X == x && c.Y == y);
        }

        /// <summary>The famous cities in a range of tiles, as the map's grids carry them.</summary>
        private List<FamousCity> FamousCitiesIn(int left, int top, int right, int bottom)
        {
            return FamousCities.FindAll(c => c.X >= left && c.X <= right && c.Y >= top && c.Y <= bottom);
        }

        /// <summary>
        /// The alliance takes the city (none for an empty name); its stratagems and any war on it
        /// end, and every client in the world is sent its tile.
        /// </summary>
        public void HoldFamousCity(FamousCity city, string alliance)
        {
            lock (mLock)
            {
                string before = city.Holder;
                city.Holder = alliance ?? string.Empty;
                city.Stratagems.Clear();
                CityWarState war = CityWar(city.X, city.Y);
                war.DeclareEnd = 0;
                war.DeclaredBy = string.Empty;
                SendCityToAll(city.X, city.Y);
                PassesChanged(city, before);
            }
        }

        /// <summary>
        /// Every client in the world is sent the city's tile; one whose socket is closing as it
        /// leaves is passed over.
        /// </summary>
        private void SendCityToAll(int x, int y)
        {
            foreach (GameSession session in mSessions.ToArray())
            {
                try
                {
                    if (session.Role != null)
                        SendGrids(session, x, y, 1, 1);
                }
                catch (System.IO.IOException)
                {
                }
            }
        }

        /// <summary>
        /// A march that reaches a famous city fights for its role's alliance: when the city is
        /// held by none, or by another alliance that its own alliance has declared war on, the
        /// march's soldiers fall on its walls, and at none left the alliance takes it, whole. The
        /// march turns home. False when no famous city stands there.
        /// </summary>
        private bool AttackFamousCity(ServerMarch march)
        {
            FamousCity city = FamousCityAt(march.To[0], march.To[1]);
            if (city == null)
                return false;
            string alliance = PropString(march.Owner, "GuildName");
            CityWarState war = CityWar(city.X, city.Y);
            if (alliance.Length > 0 && alliance != city.Holder && (city.Holder.Length == 0 || (war.Declared(Now()) && war.DeclaredBy == alliance)))
            {
                war.Durability = Math.Max(0, war.Durability - march.Army.GetInt("SoldierCountMax"));
                if (war.Durability == 0)
                {
                    war.Durability = CITY_DURABILITY;
                    HoldFamousCity(city, alliance);
                }
                else
                    SendCityToAll(city.X, city.Y);
            }
            Return(march);
            return true;
        }

        /// <summary>The alliance becomes a nation of that rank (GuildState), as its founding and promotions make it.</summary>
        public void SetAllianceState(ServerAlliance alliance, int state)
        {
            lock (mLock)
            {
                SetNationState(alliance, state);
            }
        }

        /// <summary>
        /// The city as the map's grids carry a building: tile, the holder's index among the range's
        /// alliances, type S, level, sort, style, durability %, name, declaration end, peace state
        /// and end, abandon time.
        /// </summary>
        private void AddFamousCity(VarStore answer, FamousCity city, List<string> alliances)
        {
            CityWarState war = CityWar(city.X, city.Y);
            answer.AddInt((int)MathTools.SpellInt((ushort)city.X, (ushort)city.Y));
            answer.AddInt(alliances.IndexOf(city.Holder) + 1);
            answer.AddInt((int)CityType.CONF_CITY_TYPE_S);
            answer.AddInt(city.Level);
            answer.AddInt((int)WorldBuildInfo.eCitySort.SubCity);
            answer.AddInt(0);
            answer.AddInt(DurabilityPercent(city.X, city.Y));
            answer.AddWideStr(city.Name);
            answer.AddInt64(war.DeclareEnd);
            answer.AddInt((int)war.Shield);
            answer.AddInt64(war.ShieldEnd);
            answer.AddInt64(0);
        }

        /// <summary>
        /// What stands between the role's alliance and a declaration on the city: 1 when its
        /// alliance has a declaration running on another city, the cities it has declared on, 1
        /// when another declaration holds this one, 1 when a member's province lies beside the
        /// city, and the city's protection. Null when the city is no famous city.
        /// </summary>
        private int[] DeclareConditions(ServerRole role, int x, int y)
        {
            FamousCity city = FamousCityAt(x, y);
            if (city == null)
                return null;
            string alliance = PropString(role, "GuildName");
            long now = Now();
            List<FamousCity> declared = FamousCities.FindAll(c => CityWar(c.X, c.Y).Declared(now) && CityWar(c.X, c.Y).DeclaredBy == alliance);
            ServerAlliance own = AllianceOf(role);
            bool neighbour = own != null && own.Members.Exists(m => m.Province != null && Array.IndexOf(city.Neighbours, m.Province.Id) >= 0);
            return new[]
            {
                declared.Exists(c => c != city) ? 1 : 0,
                declared.Count,
                CityWar(x, y).Declared(now) ? 1 : 0,
                neighbour ? 1 : 0,
                (int)KeyConst.GUILD_SPECIAL_STATE.GUILD_SPECIAL_STATE_NONE,
            };
        }

        /// <summary>
        /// The alliance message's declarations (301): 67 (x, y) is answered with the conditions
        /// (401 [78, x, y, conditions]); 68 (x, y) declares when a member with the right to handle
        /// the alliance's relations, of a kingdom or above, asks it on a city another alliance
        /// holds, not lower than its own, and every condition holds; the city's tile goes to every
        /// client. False for another request.
        /// </summary>
        private bool OnFamousCityDeclare(GameSession session, ServerAlliance own, VarStore args)
        {
            int sub = args.GetInt(0);
            if (sub != GUILD_DECLARE_CONDITION && sub != GUILD_DECLARE)
                return false;
            int x = args.GetInt(1);
            int y = args.GetInt(2);
            int[] conditions = DeclareConditions(session.Role, x, y);
            if (conditions == null)
                return true;
            if (sub == GUILD_DECLARE)
            {
                FamousCity city = FamousCityAt(x, y);
                ServerAlliance holder = FindAlliance(city.Holder);
                int right = 1 << (int)RolePropertyManager.EAllianceRight.GUILD_AUZ_HANDLE_RELATIONSHIP;
                if (own == null || holder == null || holder == own || (PropInt(session.Role, "GuildRight") & right) == 0
                    || own.State < KeyConst.GUILD_CAPITAL || holder.State < own.State
                    || conditions[0] != 0 || conditions[1] >= (int)KeyConst.GUILD_LIMIT_NUM.GUILD_LIMIT_ATTACK_AREA_NUM
                    || conditions[2] != 0 || conditions[3] != 1 || conditions[4] == (int)KeyConst.GUILD_SPECIAL_STATE.GUILD_SPECIAL_STATE_PROTECTED)
                    return true;
                CityWarState war = CityWar(x, y);
                war.DeclareEnd = Now() + FAMOUS_DECLARE_SECONDS;
                war.DeclaredBy = own.Name;
                SendCityToAll(x, y);
                conditions = DeclareConditions(session.Role, x, y);
            }
            VarStore answer = VarStore.CreateVarStore();
            answer.AddInt((int)AllianceService.SC_SUB_MSG.SC_GUILD_DECL_WAR_CONDITION);
            answer.AddInt(x);
            answer.AddInt(y);
            foreach (int value in conditions)
                answer.AddInt(value);
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_GUILD, answer);
            return true;
        }

        /// <summary>
        /// 321 [0, the holder, x, y, random, row]: the declarer's attack stratagem on the city its
        /// alliance has declared on; [1, own alliance, x, y, random, row]: the holder's defence,
        /// set by a member with the right to handle relations (one at a time); [2, x, y] asks the
        /// stratagems on the city, answered 414 [count, then row, alliance, state, begin each].
        /// </summary>
        private void OnStratagem(GameSession session, VarStore args)
        {
            int sub = args.GetInt(0);
            bool query = sub == STRATAGEM_QUERY;
            int x = args.GetInt(query ? 1 : 2);
            int y = args.GetInt(query ? 2 : 3);
            FamousCity city = FamousCityAt(x, y);
            if (city == null)
                return;
            string alliance = PropString(session.Role, "GuildName");
            int right = 1 << (int)RolePropertyManager.EAllianceRight.GUILD_AUZ_HANDLE_RELATIONSHIP;
            bool may = alliance.Length > 0 && (PropInt(session.Role, "GuildRight") & right) != 0;
            if (sub == STRATAGEM_ATTACK || sub == STRATAGEM_DEFENCE)
            {
                bool attack = sub == STRATAGEM_ATTACK;
                CityWarState war = CityWar(x, y);
                if (!may || (attack ? !(war.Declared(Now()) && war.DeclaredBy == alliance) : city.Holder != alliance))
                    return;
                city.Stratagems.RemoveAll(s => s.Alliance == alliance);
                bool random = args.GetInt(4) == 1;
                city.Stratagems.Add(new Stratagem { Id = random ? 0 : args.GetInt(5), Random = random, Alliance = alliance, Attack = attack, Begin = Now() });
            }
            else if (!query)
                return;
            VarStore answer = VarStore.CreateVarStore();
            answer.AddInt(city.Stratagems.Count);
            foreach (Stratagem stratagem in city.Stratagems)
            {
                answer.AddInt(stratagem.Id);
                answer.AddWideStr(stratagem.Alliance);
                answer.AddInt(STRATAGEM_SET);
                answer.AddInt64(stratagem.Begin);
            }
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_WAR_STRATAGEM, answer);
        }
    }
}
