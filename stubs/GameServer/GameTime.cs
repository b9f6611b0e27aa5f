// Stand-in for the game's server: its clock (message 503, answered with 1003), by which the client
// sets its server time: the seconds since 1970 in UTC (as Now(), but the second begun counted whole,
// so that the client's clock, set from whole seconds, never stands behind a time the server has
// just stamped), and the milliseconds since 1970 in UTC and in the server's own zone, which is UTC here.
using System;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;

namespace GameServerStandIn
{
    public partial class ServerWorld
    {
        partial void ServeGameTime()
        {
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_GET_SERVERTIME] = (session, args) =>
            {
                long utc = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                VarStore time = VarStore.CreateVarStore();
                time.AddInt64((utc + 999) / 1000);
                time.AddInt64(utc);
                time.AddInt64(utc);
                SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_SERVER_TIME, time);
            };
        }
    }
}
