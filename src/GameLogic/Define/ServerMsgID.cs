using ClientNet;

namespace Civilization.GameLogic.Define
{
    /// <summary>
    /// Server messages that are listened to through Helper.Net.RegistRecvCallBack, numbered as the
    /// receiver raises them (ClientNet.NetEventCode).
    /// </summary>
    public enum ServerMsgID
    {
        OBJECTPROPERTYCHANGE = NetEventCode.on_object_property_change,
    }
}
