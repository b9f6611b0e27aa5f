// Stand-in for the game's server: the war effects an alliance sets on its forts (the fort effect,
// 325 answered on 417, and the warning effect, 323 answered on 416), the conscription into a fort
// (325/3 answered on 430/2, carried out by 303/4), the forts listed for a march on a target
// (327/2, answered on 430/1) and the march from a fort (124/3), see AllianceBuild.cs.
using System;
using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.GameLogic;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;

namespace GameServerStandIn
{
    /// <summary>The fort effect and the warning effect set on a fort (0: none), and when each was set.</summary>
    public class ServerWarEffects
    {
        public int FortEffect;
        public long FortEffectSet;
        public int WarnEffect;
        public long WarnEffectSet;
    }

    public partial class ServerWorld
    {
        /// <summary>
        /// An effect of Config/ExtendsXml/WarFortEffect.xml or WarWarnEffect.xml (both hold the
        /// same rows): the fort level it needs, its cooldown in seconds and the alliance orders it costs.
        /// </summary>
        private static readonly Dictionary<int, int[]> WarEffects = new Dictionary<int, int[]>
        {
            { 1, new[] { 1, 7200, 1 } },
            { 2, new[] { 2, 7200, 2 } },
        };
        // What a conscription costs out of the alliance's orders.
        public const int CONSCRIPT_ORDERS = 1;
        // The march from a fort, a sub-message of 124 (C2SWarMsg.WC_START_MARCH).
        private const int FORT_MARCH = (int)C2SWarMsg.WC_START_MARCH;

        private readonly Dictionary<ServerAllianceBuild, ServerWarEffects> mWarEffects = new Dictionary<ServerAllianceBuild, ServerWarEffects>();

        /// <summary>The war effects set on an alliance building.</summary>
        public ServerWarEffects WarEffectsOf(ServerAllianceBuild build)
        {
            lock (mLock)
            {
                ServerWarEffects effects;
                if (!mWarEffects.TryGetValue(build, out effects))
                    mWarEffects[build] = effects = new ServerWarEffects();
                return effects;
            }
        }

        partial void ServeWarForts()
        {
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_WAR_FORT_EFFECT] = (session, args) => OnWarEffect(session, args, false);
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_WAR_WARN_EFFECT] = (session, args) => OnWarEffect(session, args, true);
            // 327 is both the talent books' message and the fort list's: a talent book request
            // names a hero or a book (a string) after its sub-message, the fort list the target's
            // x and y (ints).
            Action<GameSession, VarStore> books = mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_TALENT_BOOK];
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_ASK_WAR_FORT_INFO] = (session, args) =>
            {
                if (args.GetCount() > 2 && args.GetVarType(1) == VAR_TYPE.VAR_TYPE_INT)
                    SendFortList(session, args.GetInt(1), args.GetInt(2));
                else
                    books(session, args);
            };
            Action<GameSession, VarStore> march = mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_MARCH];
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_MARCH] = (session, args) =>
            {
                if (args.GetInt(0) == FORT_MARCH)
                    MarchFromFort(session, args);
                else
                    march(session, args);
            };
            Action<GameSession, VarStore> fort = mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_FORT];
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_FORT] = (session, args) =>
            {
                if (args.GetInt(0) == (int)C2SWarFortSubMsg.C2S_CONSCRIPT)
                    Conscript(session, args.GetInt(1), args.GetInt(2));
                else
                    fort(session, args);
            };
        }

        /// <summary>
        /// 325 or 323 (warn): 0 (effect, x, y) sets the effect on a fort of the role's alliance,
        /// by a member with the right to manage its buildings, when the fort's level reaches the
        /// effect's, no effect of the kind cools down and the alliance holds the orders it costs;
        /// 1 (x, y) asks for the fort's effect; 3 (x, y) asks what a conscription into it takes.
        /// </summary>
        private void OnWarEffect(GameSession session, VarStore args, bool warn)
        {
            lock (mLock)
            {
                int sub = args.GetInt(0);
                int at = sub == (int)C2SWarFortSubMsg.C2SWF_SELECT_EFFECT ? 2 : 1;
                ServerAlliance own = AllianceOf(session.Role);
                ServerAllianceBuild build = OwnBuild(own, args.GetInt(at), args.GetInt(at + 1));
                if (build == null)
                {
                    Console.WriteLine("GameServer: war effect request " + sub + " on no fort of the role's alliance");
                    return;
                }
                if (sub == (int)C2SWarFortSubMsg.C2SWF_QUERY_GROUP_RECRUIT_INFO && !warn)
                {
                    VarStore recruit = VarStore.CreateVarStore();
                    recruit.AddInt((int)S2CWarFortSubMsg.S2CWF_QUERY_RECRUIT_INFO);
                    recruit.AddInt(ConscriptPlaces(session.Role, build));
                    recruit.AddInt(own.Orders);
                    SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_WAR_FORT_INFO, recruit);
                    return;
                }
                ServerWarEffects effects = WarEffectsOf(build);
                if (sub == (int)C2SWarFortSubMsg.C2SWF_SELECT_EFFECT)
                {
                    int[] effect;
                    long now = Now();
                    long set = warn ? effects.WarnEffectSet : effects.FortEffectSet;
                    int current = warn ? effects.WarnEffect : effects.FortEffect;
                    if (!WarEffects.TryGetValue(args.GetInt(1), out effect) || (PropInt(session.Role, "GuildRight") & RIGHT_MANAGE) == 0
                        || build.Level < effect[0] || own.Orders < effect[2] || (current != 0 && set + WarEffects[current][1] > now))
                    {
                        Console.WriteLine("GameServer: war effect " + args.GetInt(1) + " refused at " + build.X + "," + build.Y);
                        return;
                    }
                    own.Orders -= effect[2];
                    if (warn)
                    {
                        effects.WarnEffect = args.GetInt(1);
                        effects.WarnEffectSet = now;
                    }
                    else
                    {
                        effects.FortEffect = args.GetInt(1);
                        effects.FortEffectSet = now;
                    }
                }
                SendWarEffect(session, own, effects, warn);
            }
        }

        /// <summary>
        /// 417: 0, the alliance's orders, 1 and the effect, when it was set and its cooldown (or
        /// 0 with none set); 416: 0, the orders, the effect, when set and its cooldown.
        /// </summary>
        private static void SendWarEffect(GameSession session, ServerAlliance own, ServerWarEffects effects, bool warn)
        {
            int effect = warn ? effects.WarnEffect : effects.FortEffect;
            VarStore answer = VarStore.CreateVarStore();
            answer.AddInt(warn ? (int)S2CWarWarnSubMsg.S2CWW_QUERY_WAR_WARN_INFO : (int)S2CWarFortSubMsg.S2CWF_QUERY_WAR_FORT_INFO);
            answer.AddInt(own.Orders);
            if (!warn)
                answer.AddInt(effect != 0 ? 1 : 0);
            if (warn || effect != 0)
            {
                answer.AddInt(effect);
                answer.AddInt64(warn ? effects.WarnEffectSet : effects.FortEffectSet);
                answer.AddInt(effect != 0 ? WarEffects[effect][1] : 0);
            }
            SendCustom(session, warn ? ServerMsgDefine.SERVER_CUSTOMMSG_WAR_WARN : ServerMsgDefine.SERVER_CUSTOMMSG_WAR_FORT, answer);
        }

        /// <summary>The places of the fort that the role's idle armies at home can take: free ones, at most as many armies.</summary>
        private int ConscriptPlaces(ServerRole role, ServerAllianceBuild build)
        {
            int free = ALLIANCE_BUILD_ARMIES - Garrison(build).Count - mMarches.FindAll(m => m.To[0] == build.X && m.To[1] == build.Y).Count;
            int idle = ArmiesOf(role).Armies.FindAll(a => a.GetString("ChiefUID").Length > 0 && a.GetInt("MoveStatus") == ARMY_IDLE && !Standing(role, a)).Count;
            return Math.Max(0, Math.Min(free, idle));
        }

        /// <summary>
        /// 303/4 (x, y): a conscription into a fort of the role's alliance, for an alliance order:
        /// as many of the role's idle armies as the fort has free places march from home to stand in it.
        /// </summary>
        private void Conscript(GameSession session, int x, int y)
        {
            lock (mLock)
            {
                ServerAlliance own = AllianceOf(session.Role);
                ServerAllianceBuild build = OwnBuild(own, x, y);
                int places = build == null ? 0 : ConscriptPlaces(session.Role, build);
                if (places == 0 || own.Orders < CONSCRIPT_ORDERS)
                {
                    Console.WriteLine("GameServer: conscription into " + x + "," + y + " refused");
                    return;
                }
                own.Orders -= CONSCRIPT_ORDERS;
                foreach (ServerViewObj army in ArmiesOf(session.Role).Armies.FindAll(a => a.GetString("ChiefUID").Length > 0 && a.GetInt("MoveStatus") == ARMY_IDLE && !Standing(session.Role, a)))
                {
                    if (places-- == 0)
                        break;
                    ServerMarch march = new ServerMarch
                    {
                        Uid = session.Role.Ident + "-march" + mNextMarch++,
                        Owner = session.Role,
                        Army = army,
                        Type = (int)MarchType.PURPOSE_TYPE_Defend,
                        Sub = MARCH_SUB_OUT,
                        Soldiers = army.GetInt("TotalCount"),
                    };
                    march.Path.Add(new[] { army.GetInt("ReturnX"), army.GetInt("ReturnZ") });
                    march.Path.Add(new[] { x, y });
                    Go(march, ARMY_MARCHING);
                }
            }
        }

        /// <summary>
        /// 430/1: the forts of the role's alliance, each one's name, x, y, uid, the role's armies
        /// standing in it, their stamina, the places it has for armies (twice), the armies' speed,
        /// its level, its kind (1: a fort), then the hurt, moving, hero-short, soldier-short and
        /// tired armies among them (none here).
        /// </summary>
        private void SendFortList(GameSession session, int x, int y)
        {
            lock (mLock)
            {
                ServerAlliance own = AllianceOf(session.Role);
                List<ServerAllianceBuild> forts = own == null ? new List<ServerAllianceBuild>() : own.Builds;
                VarStore answer = VarStore.CreateVarStore();
                answer.AddInt((int)S2CWarFortSubMsg.S2CWF_QUERY_ALL_WAR_FORT_INFO);
                answer.AddInt(forts.Count);
                for (int i = 0; i < forts.Count; i++)
                {
                    ServerAllianceBuild fort = forts[i];
                    answer.AddWideStr(fort.Name);
                    answer.AddInt(fort.X);
                    answer.AddInt(fort.Y);
                    answer.AddString(own.Name + "-fort" + (i + 1));
                    answer.AddInt(Garrison(fort).FindAll(g => g.Item1 == session.Role).Count);
                    answer.AddInt(100);
                    answer.AddInt(ALLIANCE_BUILD_ARMIES);
                    answer.AddInt(ALLIANCE_BUILD_ARMIES);
                    answer.AddFloat(MARCH_SPEED);
                    answer.AddInt(fort.Level);
                    answer.AddInt(1);
                    for (int k = 0; k < 5; k++)
                        answer.AddInt(0);
                }
                SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_WAR_FORT_INFO, answer);
            }
        }

        /// <summary>
        /// 124/3 (march type, the fort's x, y, the count of path values, the path's x, y pairs from
        /// the fort to the target): the role's armies standing in a fort of its alliance march from
        /// it along the path, for an alliance order, and come back along it.
        /// </summary>
        private void MarchFromFort(GameSession session, VarStore args)
        {
            lock (mLock)
            {
                ServerRole role = session.Role;
                ServerAlliance own = AllianceOf(role);
                ServerAllianceBuild fort = OwnBuild(own, args.GetInt(2), args.GetInt(3));
                List<int[]> path = new List<int[]>();
                for (int i = 0; i + 1 < args.GetInt(4); i += 2)
                    path.Add(new[] { args.GetInt(5 + i), args.GetInt(6 + i) });
                if (path.Count > 0 && fort != null && (path[0][0] != fort.X || path[0][1] != fort.Y))
                    path.Insert(0, new[] { fort.X, fort.Y });
                List<Tuple<ServerRole, ServerViewObj>> armies = fort == null ? new List<Tuple<ServerRole, ServerViewObj>>() : Garrison(fort).FindAll(g => g.Item1 == role);
                if (armies.Count == 0 || path.Count < 2 || own.Orders < CONSCRIPT_ORDERS)
                {
                    SendError(session, ERROR_MARCH_PATH);
                    return;
                }
                own.Orders -= CONSCRIPT_ORDERS;
                foreach (Tuple<ServerRole, ServerViewObj> garrison in armies)
                {
                    StandDown(role, garrison.Item2);
                    ServerMarch march = new ServerMarch
                    {
                        Uid = role.Ident + "-march" + mNextMarch++,
                        Owner = role,
                        Army = garrison.Item2,
                        Type = args.GetInt(1),
                        Sub = MARCH_SUB_OUT,
                        Path = new List<int[]>(path),
                        Soldiers = garrison.Item2.GetInt("TotalCount"),
                    };
                    Go(march, ARMY_MARCHING);
                }
            }
        }
    }
}
