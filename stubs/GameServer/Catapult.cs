// Stand-in for the game's server: stones thrown at another role's city by an alliance's managers
// (see Program.cs). The tile menu over an enemy city asks whether a throw may be made (326,
// answered by 418); a throw (324) costs the thrower an alliance order, lowers the city's
// durability (CityWar.cs) and starts the alliance's cooldown, and every client is shown the stones
// falling (419). No alliance here has a catapult building, so its level is 0.
using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.UI;

namespace GameServerStandIn
{
    public partial class ServerWorld
    {
        // A throw's cost in alliance orders, its harm to the city's durability and the alliance's
        // cooldown after it (seconds).
        public const int CATAPULT_ORDERS = 1;
        public const int CATAPULT_HARM = 500;
        public const int CATAPULT_SECONDS = 300;

        // When each alliance may throw again.
        private readonly Dictionary<string, long> mCatapultReady = new Dictionary<string, long>();

        private void ServeCatapult()
        {
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_ASK_CATAPULT_INFO] = OnCatapultInfo;
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_CATAPULT] = OnCatapult;
        }

        /// <summary>
        /// Whether the role may throw at the city on the tile now: in an alliance, with the right to
        /// manage its buildings, at a city of another alliance's or of no alliance's, off cooldown,
        /// with the orders a throw costs.
        /// </summary>
        private ThrowToneErrCode CatapultState(ServerRole role, int x, int y)
        {
            string alliance = PropString(role, "GuildName");
            if (alliance.Length == 0)
                return ThrowToneErrCode.CATE_NOT_GUILD;
            if ((PropInt(role, "GuildRight") & RIGHT_MANAGE_BUILD) == 0)
                return ThrowToneErrCode.CATE_POWER_NOTFILL;
            WorldCity city = WorldCities().Find(c => c.X == x && c.Y == y);
            if (city == null)
                return ThrowToneErrCode.CATE_EMPTY_CITY;
            if (city.Owner == role || PropString(city.Owner, "GuildName") == alliance)
                return ThrowToneErrCode.CATE_NOTCAN_SELF;
            if (CatapultReady(alliance) > Now())
                return ThrowToneErrCode.CATE_CAT_CD;
            if (AllianceOrders(role) < CATAPULT_ORDERS)
                return ThrowToneErrCode.CATE_GUILDORDER_NOTFILL;
            return ThrowToneErrCode.CATE_SUCCEED;
        }

        private long CatapultReady(string alliance)
        {
            long ready;
            return mCatapultReady.TryGetValue(alliance, out ready) ? ready : 0;
        }

        /// <summary>
        /// 326 (x, y): 418, x, y, whether a throw may be made (ThrowToneErrCode), when the cooldown
        /// ends, the role's alliance orders and the catapult's level.
        /// </summary>
        private void OnCatapultInfo(GameSession session, VarStore args)
        {
            int x = args.GetInt(0);
            int y = args.GetInt(1);
            VarStore answer = VarStore.CreateVarStore();
            lock (mLock)
            {
                answer.AddInt(x);
                answer.AddInt(y);
                answer.AddInt((int)CatapultState(session.Role, x, y));
                answer.AddInt64(CatapultReady(PropString(session.Role, "GuildName")));
                answer.AddInt(AllianceOrders(session.Role));
                answer.AddInt(0);
            }
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_CATAPULT, answer);
        }

        /// <summary>
        /// 324 (x, y): a throw, when it may be made and the city is not shielded: the order is
        /// spent, the city loses durability and the alliance waits out its cooldown; every client
        /// sees the stones fall (419: the count of tiles hit, then x, y of each).
        /// </summary>
        private void OnCatapult(GameSession session, VarStore args)
        {
            int x = args.GetInt(0);
            int y = args.GetInt(1);
            lock (mLock)
            {
                if (CatapultState(session.Role, x, y) != ThrowToneErrCode.CATE_SUCCEED || !DamageCity(x, y, CATAPULT_HARM))
                    return;
                ServerHeroes heroes = HeroesOf(session.Role);
                SpendItem(session, heroes, heroes.Items.Find(i => i.GetString("Config") == ALLIANCE_ORDER_ITEM), CATAPULT_ORDERS);
                mCatapultReady[PropString(session.Role, "GuildName")] = Now() + CATAPULT_SECONDS;
                VarStore stones = VarStore.CreateVarStore();
                stones.AddInt(1);
                stones.AddInt(x);
                stones.AddInt(y);
                foreach (GameSession other in mSessions)
                    if (other.Role != null)
                        SendCustom(other, ServerMsgDefine.SERVER_CUSTOMMSG_CATAPULT_RESULT, stones);
            }
        }
    }
}
