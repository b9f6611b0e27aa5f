using Civilization.GameLogic.Service;

namespace Civilization.GameLogic
{
    /// <summary>
    /// Welfare sub messages of the login reward message (128, answered on 223). No define numbers
    /// them; they follow in order the login reward sub messages that share the message.
    /// </summary>
    public enum CS_CUSTOM_FUN
    {
        CS_CUSTOM_FIRSTCHARGE_REWARD_DATA = LoginActivityPanelService.CS_LOGIN_REWARD.CS_LEVELUP_REWARD_GET + 1,
        CS_CUSTOM_FIRSTCHARGE_GET_AWARD,
        CS_CUSTOM_FIRSTCHARGE_REFRESH,
        CS_CUSTOM_WEEK_AWARD_,
        CS_CUSTOM_MONTH_AWARD_,
        CS_CUSTOM_SUPER_WELFARE_DATA,
    }
}
