// Stand-in for the game's server: the role's armies, kept in the army view, and its battle
// reports (see Program.cs).
using System;
using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using ClientNet;

namespace GameServerStandIn
{
    /// <summary>
    /// A role's armies (the army view): each has a chief hero or none (an empty army, ready to be
    /// formed).
    /// </summary>
    public class ServerArmies
    {
        public readonly List<ServerViewObj> Armies = new List<ServerViewObj>();

        public ServerViewObj Find(string uid)
        {
            return Armies.Find(a => a.GetString("UniqueID") == uid);
        }

        public ServerViewObj OfHero(string heroUid)
        {
            return Armies.Find(a => a.GetString("ChiefUID") == heroUid);
        }

        public int Formed
        {
            get { return Armies.FindAll(a => a.GetString("ChiefUID").Length > 0).Count; }
        }
    }

    public partial class ServerWorld
    {
        public const int ERROR_ARMY_NOT_FOUND = 4001;
        public const int ERROR_ARMY_LIMIT = 4002;
        public const int ERROR_HERO_IN_ARMY = 4003;

        // How many armies a role may form (its CreateArmyMaxCounts), and the soldiers a chief leads.
        public const int ARMY_LIMIT = 2;
        public const int ARMY_SOLDIERS = 100;
        // An army's slots: the chief's (1) and four more (FormationPanel's five).
        public const int ARMY_SLOTS = 5;

        // 201's sub-messages (FormationService.CS_SUB_MSG) and 301's answers (SC_SUB_MSG).
        private const int ARMY_ADD = 1;
        private const int ARMY_REMOVE = 2;
        private const int ARMY_HEROES = 7;
        private const int ARMY_FORMATION = 8;
        private const int ARMY_CITY_COUNTS = 14;
        private const int ARMY_FIRE_FORCED = 15;
        private const int ARMY_RECRUIT_MARCH = 15;

        private readonly Dictionary<ServerRole, ServerArmies> mArmies = new Dictionary<ServerRole, ServerArmies>();

        partial void ServeArmy()
        {
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_ARMY_MGT] = OnArmy;
            ServeReports();
        }

        /// <summary>
        /// The role's armies: as many empty ones as it may form, all of its main city.
        /// </summary>
        public ServerArmies ArmiesOf(ServerRole role)
        {
            lock (mLock)
            {
                ServerArmies armies;
                if (!mArmies.TryGetValue(role, out armies))
                {
                    armies = new ServerArmies();
                    mArmies.Add(role, armies);
                    for (int i = 1; i <= ARMY_LIMIT; i++)
                    {
                        ServerViewObj army = new ServerViewObj { Index = i };
                        army.SetProp("UniqueID", VAR_TYPE.VAR_TYPE_STRING, role.Ident + "-army" + i);
                        army.SetProp("CityUID", VAR_TYPE.VAR_TYPE_STRING, CityOf(role).Uid);
                        army.SetProp("ChiefUID", VAR_TYPE.VAR_TYPE_STRING, string.Empty);
                        army.SetProp("Formation", VAR_TYPE.VAR_TYPE_INT, 0);
                        army.SetProp("TotalCount", VAR_TYPE.VAR_TYPE_INT, 0);
                        army.SetProp("SoldierCountMax", VAR_TYPE.VAR_TYPE_INT, 0);
                        army.SetProp("ReturnX", VAR_TYPE.VAR_TYPE_INT, role.MainCityX);
                        army.SetProp("ReturnZ", VAR_TYPE.VAR_TYPE_INT, role.MainCityY);
                        army.SetProp("CurPosX", VAR_TYPE.VAR_TYPE_INT, role.MainCityX);
                        army.SetProp("CurPosZ", VAR_TYPE.VAR_TYPE_INT, role.MainCityY);
                        army.SetProp("Speed", VAR_TYPE.VAR_TYPE_FLOAT, MARCH_SPEED);
                        army.SetProp("MoveStatus", VAR_TYPE.VAR_TYPE_INT, ARMY_IDLE);
                        armies.Armies.Add(army);
                    }
                }
                return armies;
            }
        }

        /// <summary>
        /// Puts the role's armies in the army view made at entry, its army limit on the role, and its
        /// table of battle reports.
        /// </summary>
        partial void ArmyViews(GameSession session)
        {
            session.Role.SetProp("CreateArmyMaxCounts", VAR_TYPE.VAR_TYPE_INT, ARMY_LIMIT);
            ReportTable(session.Role);
            foreach (ServerViewObj army in ArmiesOf(session.Role).Armies)
                SendViewAdd(session, DataViewNameDefine.VIEWPORT_ARMY, army);
        }

        /// <summary>
        /// 201: the sub-message, then its values. 1 (FormationPanel): city, army, slot, hero, [the
        /// formation]; the hero leads the army (slot 1) or joins it (slots 2 to 5). 2: city, army, slot; 15: army; the army's heroes
        /// leave it. 7: army; answered by its heroes. 8: city, army, formation. 14: answered by
        /// each city's formed armies and limit.
        /// </summary>
        private void OnArmy(GameSession session, VarStore args)
        {
            int sub = args.GetInt(0);
            ServerArmies armies = ArmiesOf(session.Role);
            switch (sub)
            {
                case ARMY_ADD:
                    if (args.GetInt(3) > 1)
                        AddToSlot(session, armies.Find(args.GetString(2)), args.GetInt(3), args.GetString(4));
                    else
                        AddChief(session, armies, args.GetString(1), args.GetString(2), args.GetString(4));
                    break;
                case ARMY_REMOVE:
                    Dissolve(session, armies, args.GetString(2));
                    break;
                case ARMY_FIRE_FORCED:
                    Dissolve(session, armies, args.GetString(1));
                    break;
                case ARMY_HEROES:
                    ServerViewObj asked = armies.Find(args.GetString(1));
                    if (asked != null)
                        SendArmyHeroes(session, asked);
                    break;
                case ARMY_FORMATION:
                    ServerViewObj formed = armies.Find(args.GetString(2));
                    if (formed == null)
                    {
                        SendError(session, ERROR_ARMY_NOT_FOUND);
                        return;
                    }
                    ChangeViewProp(session, DataViewNameDefine.VIEWPORT_ARMY, formed, "Formation", VAR_TYPE.VAR_TYPE_INT, args.GetInt(3));
                    VarStore changed = VarStore.CreateVarStore();
                    changed.AddInt(ARMY_FORMATION);
                    changed.AddInt(args.GetInt(3));
                    SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_ARMY_MGT, changed);
                    break;
                case ARMY_QUERY_REFILL:
                case ARMY_REFILL:
                    OnRefill(session, sub, args);
                    break;
                case ARMY_CITY_COUNTS:
                    VarStore counts = VarStore.CreateVarStore();
                    counts.AddInt(ARMY_CITY_COUNTS);
                    counts.AddString(CityOf(session.Role).Uid);
                    counts.AddInt(armies.Formed);
                    counts.AddInt(ARMY_LIMIT);
                    SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_ARMY_MGT, counts);
                    break;
                default:
                    Console.WriteLine("GameServer: army sub-message " + sub + " not served");
                    break;
            }
        }

        /// <summary>
        /// A hero of the role, in no army, becomes the chief of an empty army, which takes the
        /// city it was formed for; the hero's ArmyUID and the army's ChiefUID follow.
        /// </summary>
        private void AddChief(GameSession session, ServerArmies armies, string city, string armyUid, string heroUid)
        {
            ServerViewObj army = armies.Find(armyUid);
            ServerViewObj hero = HeroesOf(session.Role).FindHero(heroUid);
            if (army == null)
            {
                SendError(session, ERROR_ARMY_NOT_FOUND);
                return;
            }
            if (hero == null)
            {
                SendError(session, ERROR_HERO_NOT_FOUND);
                return;
            }
            if (hero.GetString("ArmyUID").Length > 0 || army.GetString("ChiefUID").Length > 0)
            {
                SendError(session, ERROR_HERO_IN_ARMY);
                return;
            }
            if (armies.Formed >= ARMY_LIMIT)
            {
                SendError(session, ERROR_ARMY_LIMIT);
                return;
            }
            int view = DataViewNameDefine.VIEWPORT_ARMY;
            if (city.Length > 0)
                ChangeViewProp(session, view, army, "CityUID", VAR_TYPE.VAR_TYPE_STRING, city);
            ChangeViewProp(session, view, army, "SoldierCountMax", VAR_TYPE.VAR_TYPE_INT, ARMY_SOLDIERS);
            ChangeViewProp(session, view, army, "ChiefUID", VAR_TYPE.VAR_TYPE_STRING, heroUid);
            ChangeViewProp(session, DataViewNameDefine.VIEWPORT_HERO, hero, "SoldierCountMax", VAR_TYPE.VAR_TYPE_INT, ARMY_SOLDIERS);
            ChangeViewProp(session, DataViewNameDefine.VIEWPORT_HERO, hero, "ArmyPos", VAR_TYPE.VAR_TYPE_INT, 1);
            ChangeViewProp(session, DataViewNameDefine.VIEWPORT_HERO, hero, "ArmyUID", VAR_TYPE.VAR_TYPE_STRING, armyUid);
            SendArmyHeroes(session, army);
        }

        /// <summary>
        /// A hero of the role, in no army, takes a free slot (2 to 5) of a formed army at home,
        /// unless a hero of its kind is there already.
        /// </summary>
        private void AddToSlot(GameSession session, ServerViewObj army, int slot, string heroUid)
        {
            ServerViewObj hero = HeroesOf(session.Role).FindHero(heroUid);
            if (army == null || army.GetString("ChiefUID").Length == 0 || army.GetInt("MoveStatus") != ARMY_IDLE)
            {
                SendError(session, ERROR_ARMY_NOT_FOUND);
                return;
            }
            List<ServerViewObj> inArmy = HeroesOf(session.Role).Heroes.FindAll(h => h.GetString("ArmyUID") == army.GetString("UniqueID"));
            if (hero == null || slot > ARMY_SLOTS || hero.GetString("ArmyUID").Length > 0
                || inArmy.Exists(h => h.GetInt("ArmyPos") == slot || h.GetString("Config") == hero.GetString("Config")))
            {
                SendError(session, ERROR_HERO_IN_ARMY);
                return;
            }
            ChangeViewProp(session, DataViewNameDefine.VIEWPORT_HERO, hero, "SoldierCountMax", VAR_TYPE.VAR_TYPE_INT, ARMY_SOLDIERS);
            ChangeViewProp(session, DataViewNameDefine.VIEWPORT_HERO, hero, "ArmyPos", VAR_TYPE.VAR_TYPE_INT, slot);
            ChangeViewProp(session, DataViewNameDefine.VIEWPORT_HERO, hero, "ArmyUID", VAR_TYPE.VAR_TYPE_STRING, army.GetString("UniqueID"));
            SendArmyHeroes(session, army);
        }

        /// <summary>
        /// The army's heroes leave it, and it is empty again; answered by 301 (2, the heroes).
        /// </summary>
        private void Dissolve(GameSession session, ServerArmies armies, string armyUid)
        {
            ServerViewObj army = armies.Find(armyUid);
            if (army == null)
            {
                SendError(session, ERROR_ARMY_NOT_FOUND);
                return;
            }
            List<ServerViewObj> heroes = HeroesOf(session.Role).Heroes.FindAll(h => h.GetString("ArmyUID") == armyUid);
            // The army is empty before its heroes are free, so a client that sees a hero free
            // sees its army empty too.
            ChangeViewProp(session, DataViewNameDefine.VIEWPORT_ARMY, army, "ChiefUID", VAR_TYPE.VAR_TYPE_STRING, string.Empty);
            ChangeViewProp(session, DataViewNameDefine.VIEWPORT_ARMY, army, "SoldierCountMax", VAR_TYPE.VAR_TYPE_INT, 0);
            VarStore removed = VarStore.CreateVarStore();
            removed.AddInt(ARMY_REMOVE);
            removed.AddInt(heroes.Count);
            foreach (ServerViewObj hero in heroes)
            {
                ChangeViewProp(session, DataViewNameDefine.VIEWPORT_HERO, hero, "ArmyUID", VAR_TYPE.VAR_TYPE_STRING, string.Empty);
                ChangeViewProp(session, DataViewNameDefine.VIEWPORT_HERO, hero, "ArmyPos", VAR_TYPE.VAR_TYPE_INT, 0);
                removed.AddString(hero.GetString("UniqueID"));
            }
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_ARMY_MGT, removed);
        }

        /// <summary>
        /// 301 (7): the army's view index, its formation, then each hero: uid, recruit end time,
        /// soldiers, slot, and a value the client skips.
        /// </summary>
        private void SendArmyHeroes(GameSession session, ServerViewObj army)
        {
            if (army == null)
            {
                SendError(session, ERROR_ARMY_NOT_FOUND);
                return;
            }
            List<ServerViewObj> heroes = HeroesOf(session.Role).Heroes.FindAll(h => h.GetString("ArmyUID") == army.GetString("UniqueID"));
            VarStore answer = VarStore.CreateVarStore();
            answer.AddInt(ARMY_HEROES);
            answer.AddInt(army.Index);
            answer.AddInt(army.GetInt("Formation"));
            answer.AddInt(heroes.Count);
            foreach (ServerViewObj hero in heroes)
            {
                answer.AddString(hero.GetString("UniqueID"));
                answer.AddInt64(0L);
                answer.AddInt(hero.GetInt("SoldierCount"));
                answer.AddInt(hero.GetInt("ArmyPos"));
                answer.AddInt(0);
            }
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_ARMY_MGT, answer);
        }
    }
}
