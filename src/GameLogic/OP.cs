using Civilization.GameLogic.Define;

namespace Civilization.GameLogic
{
    /// <summary>
    /// Fort notices under the name the world scene uses.
    /// </summary>
    public static class OP
    {
        public enum OPCode
        {
            SC_CUSTOM = ServerMsgDefine.SERVER_CUSTOMMSG_FORT,
        }
    }
}
