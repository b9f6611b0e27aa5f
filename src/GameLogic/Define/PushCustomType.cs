namespace Civilization.GameLogic.Define
{
    /// <summary>
    /// Custom messages the army panel sends.
    /// </summary>
    public static class PushCustomType
    {
        public const int ClientSendData = ClientMsgDefine.CLIENT_CUSTOMMSG_BATTLE_QUEUE;
    }
}
