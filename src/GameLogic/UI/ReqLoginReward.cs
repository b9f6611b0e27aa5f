namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Sub-messages of CUSTOM_NET.REQ_LOGIN_REWARD: query the rows' claim states, or claim the row
    /// whose activity ID follows.
    /// </summary>
    public enum ReqLoginReward
    {
        QUERY_LOGIN_STATUS = 0,
        GET_LOGIN_REWARD = 1,
    }
}
