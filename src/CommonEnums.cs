/// <summary>
/// Unrelated value sets: red packet claim state, reserve troop kinds, strategy camera distance, a
/// vitality sub-message id and sound stop modes.
/// </summary>
public enum RedPacketState
{
    NoGet = 0,
    HasGet = 1,
    None = 2,
}

public enum RedifType
{
    RedifInfantry = 1,
    RedifCavalry = 2,
    RedifArcher = 3,
}

public enum RtsCameraDistance
{
    Far = 0,
    Normal = 1,
    Near = 2,
}

public enum S2C_VITALITY_SUB
{
    SC_SUB_MSG_GET_REWARD = 1,
}

public enum STOP_MODE
{
    AllowFadeout = 0,
    Immediate = 1,
    None = 2,
}
