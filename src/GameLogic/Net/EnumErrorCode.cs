namespace Civilization.GameLogic.Net
{
    /// <summary>
    /// These codes are listed out of numeric order, so match them by value and never by position.
    /// </summary>
    public enum EnumErrorCode
    {
        GS_NONE = 0,
        /// <summary>
        /// 踢下线错误码
        /// </summary>
        GS_KICK_ASSEMBLY_LINE = 20116,
        /// <summary>
        /// 账号已注销错误码
        /// </summary>
        GS_ZENIT = 20125,
        /// <summary>
        /// 平台用户登录错误码
        /// </summary>
        GS_PLATFORM_ERROR = 21138,
        /// <summary>
        /// 其它平台账号错误码
        /// </summary>
        GS_OTHER_PLATFORM = 21139,
        /// <summary>
        /// 玩家账号错误
        /// </summary>
        GS_LOGIN_PASSWORD_ERROR = 51002,

        GS_FIGHT_SERVER_CLOSE = 22004,//战斗服维护中

        /// <summary>
        /// 主机替换错误
        /// </summary>
        GS_REPLACE_ERROR = 21130,
    }
}
