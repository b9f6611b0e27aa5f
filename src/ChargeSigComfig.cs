/// <summary>
/// Settings of the pay requests sent to the game server.
/// </summary>
public static class ChargeSigComfig
{
    /// <summary>
    /// The custom message that carries every pay request.
    /// </summary>
    public const int ProtoIndex = Civilization.GameLogic.Define.ClientMsgDefine.CLIENT_CUSTOMMSG_PAY;
}
