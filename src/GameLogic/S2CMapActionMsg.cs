using Civilization.GameLogic.Define;

namespace Civilization.GameLogic
{
    /// <summary>
    /// Map notices under the name the alliance notice service uses.
    /// </summary>
    public static class S2CMapActionMsg
    {
        public const int S2C_MAP = ServerMsgDefine.SERVER_CUSTOMMSG_MAP;
    }
}
