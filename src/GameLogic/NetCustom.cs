/*
 * Gives the wild building panel its own enum names for the existing world message codes and
 * collect sub type, each equal to the constant it names.
 */
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Service;

namespace Civilization.GameLogic
{
    /// <summary>
    /// World custom messages under the names the wild building panel uses.
    /// </summary>
    public static class NetCustom
    {
        public enum CS_WORLD_CUSTOM_MSG
        {
            /// <summary>
            /// Each member takes the value of the shared constant, so casting it to int gives the
            /// same code the rest of the client uses for that message.
            /// </summary>
            CS_WORLD_CUSTOM_MSG_ARMY_INFO_QUERY = ClientMsgDefine.CLIENT_CUSTOMMSG_ARMY_MGT,
            COLLECT_ADD_OR_DELETE = ClientMsgDefine.CLIENT_CUSTOMMSG_REGION,
        }

        public enum SC_WORLD_CUSTOM_MSG
        {
            SC_WORLD_MSG_DATA_NOTIFY = ServerMsgDefine.SERVER_CUSTOMMSG_ARMY_MGT,
        }

        public enum CS_WORLD_SUB_MSG_FAVOUTITE
        {
            /// <summary>
            /// Equal in value to the collect service's delete type.
            /// </summary>
            COLLECT_DELETE = CollectPosService.COLLECT_POSINFO_TYPE.COLLECT_POSINFO_TYPE_DEL,
        }
    }
}
