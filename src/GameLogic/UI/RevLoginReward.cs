namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Sub-messages of the login reward reply, answering ReqLoginReward's query and claim.
    /// </summary>
    public static class RevLoginReward
    {
        public const int LOGIN_REWARD_LIST = 0;
        public const int LOGIN_REWARD_OP_RESULT = 1;
    }
}
