using Civilization.GameLogic.Define;
using Civilization.GameLogic.ServerData;

namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// Army messages and the resource kinds an army's upkeep is paid in.
    /// </summary>
    public static class ArmyDefine
    {
        /// <summary>
        /// Upkeep resource kinds, numbered as ResType numbers the base resources.
        /// </summary>
        public enum ArmyType
        {
            ArmyTypeCrop = ResType.RESOURCE_TYPE_CROP,
            ArmyTypeWood = ResType.RESOURCE_TYPE_WOOD,
            ArmyTypeMetal = ResType.RESOURCE_TYPE_METAL,
            ArmyTypeStone = ResType.RESOURCE_TYPE_STONE,
        }

        /// <summary>
        /// Army requests: the march message with its reconnaissance sub-message, and the army
        /// management message that carries child messages.
        /// </summary>
        public enum CS_ARMY_SUB_MSG
        {
            CS_MSG_MARCH = ClientMsgDefine.CLIENT_CUSTOMMSG_MARCH,
            CS_MSG_CHILD_MESSAGE_HANDLE = ClientMsgDefine.CLIENT_CUSTOMMSG_ARMY_MGT,
            /// <summary>
            /// Sub-message of the march message, after the three MarchingRecordService sends.
            /// </summary>
            CS_MSG_SUB_MSG_RECONNAISSANCE = 4,
        }

        /// <summary>
        /// Child messages of the army management message.
        /// </summary>
        public enum CS_ARMY_SUB_CHILD_MSG
        {
            ARMY_SUB_CHILD_MSG_COST = 18,
        }

        /// <summary>
        /// Army replies: a march has begun; its march type is the first value after the header.
        /// </summary>
        public enum SC_ARMY_SUB_MSG
        {
            SC_MSG_MSG_MARCH_BEGIN = ServerMsgDefine.SERVER_CUSTOMMSG_NEW_REGION + 1,
        }
    }
}
