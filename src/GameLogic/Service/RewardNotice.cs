namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// Login day rewards the server announces on the login reward message (223). No define numbers
    /// them; they follow in order the welfare sub messages that share the message.
    /// </summary>
    public enum RewardNotice
    {
        ONE_DAY_REWARD = CS_CUSTOM_FUN.CS_CUSTOM_SUPER_WELFARE_DATA + 1,
        TWO_DAY_REWARD,
        THREE_DAY_REWARD,
    }
}
