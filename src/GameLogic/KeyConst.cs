using Civilization.GameLogic.Define;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.Service;

namespace Civilization.GameLogic
{
    /// <summary>
    /// Alliance war and trade values under the names the war declaration and equipment lottery
    /// services use, each taken from the define or service that numbers the same thing.
    /// </summary>
    public static class KeyConst
    {
        /// <summary>
        /// The alliance state a war declaration asks for: a kingdom or above.
        /// </summary>
        public const int GUILD_CAPITAL = (int)WorldTrendHelper.GuildState.ERA_GUILD_TYPE_KINDOM;

        public enum GAMED_CLIENT_TAG
        {
            GAMED_CLIENT_GUILD_OPT = ClientMsgDefine.CLIENT_CUSTOMMSG_GUILD,
            GAMED_CLIENT_CENTER_WORLD_MAP_OPTION = ClientMsgDefine.CLIENT_CUSTOMMSG_WAR_STRATAGEM,
            GAMED_CLIENT_GET_SUBMIT_REWARD = ClientMsgDefine.CLIENT_CUSTOMMSG_TRADE_HOUSE,
        }

        /// <summary>
        /// Sub messages of the alliance message.
        /// </summary>
        public enum GUILD_TYPE
        {
            GUILD_TAG_REQUEST_GUILD_CITY_INFO = AllianceService.CS_SUB_MSG.CS_GUILD_REQUEST_GUILD_CITY_INFO,
            GUILD_TAG_REQUEST_OTHER_GUILD_INFO = AllianceService.CS_SUB_MSG.CS_GUILD_REQUEST_GUILD_RELATION,
            GUILD_TAG_REQUEST_DECLARE_WAR_INFO = AllianceService.CS_SUB_MSG.CS_GUILD_REQUEST_PVP_CONDITION,
            GUILD_TAG_DECLARE_WAR = AllianceService.CS_SUB_MSG.CS_GUILD_REQUEST_PVP_START,
            GUILD_TAG_RESPONSE_DECLARE_WAR_INFO = AllianceService.SC_SUB_MSG.SC_GUILD_DECL_WAR_CONDITION,
        }

        /// <summary>
        /// Kinds of the cities an alliance holds: the prefecture cities (types 1 to 8, as
        /// AllianceService names them). The NPC city kinds, which no define numbers, come first in
        /// order.
        /// </summary>
        public enum GUILD_TERRITORY_TYPE
        {
            TERRITORY_TYPE_NPC_CITY_NORMAL,
            TERRITORY_TYPE_NPC_CITY_RICH,
            TERRITORY_TYPE_NPC_CITY_GUIDE,
            TERRITORY_TYPE_MIN = CityType.CONF_CITY_TYPE_C_0,
            TERRITORY_TYPE_MAX = CityType.CONF_CITY_TYPE_S,
        }

        public enum GUILD_LIMIT_NUM
        {
            /// <summary>
            /// Areas an alliance may attack at once (the declaration's "City2" condition).
            /// </summary>
            GUILD_LIMIT_ATTACK_AREA_NUM = 2,
        }

        public enum GUILD_SPECIAL_STATE
        {
            GUILD_SPECIAL_STATE_NONE,
            GUILD_SPECIAL_STATE_PROTECTED,
        }

        /// <summary>
        /// Sub messages of the trade house message.
        /// </summary>
        public enum TH_TASK_TYPE
        {
            TH_TASK_TYPE_ARM = SearborneTradeDataService.SeaborneTradeC2S.CS_TRADE_HOUSE_SUB_MSG_SUBMIT_TASK,
        }
    }
}
