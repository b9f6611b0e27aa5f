/// <summary>
/// The state of a challenge reward as the server sends it: not known, not reached, ready to
/// claim, claimed.
/// </summary>
public enum GernaerRewardStatus
{
    GENERAL_REWARD_STATUS_NONE = 0,
    GENERAL_REWARD_STATUS_CANNOT = 1,
    GENERAL_REWARD_STATUS_CAN_GET = 2,
    GENERAL_REWARD_STATUS_DONE = 3,
}

/// <summary>
/// Where a seven-day entry comes from: the login activity or a task.
/// </summary>
public enum LoginType
{
    Activty = 0,
    Task = 1,
}
