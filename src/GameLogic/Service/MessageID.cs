using Civilization.GameLogic.Define;

namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// Replies the formation challenge panel listens for: its reward boxes (1 a claim result,
    /// 2 the box list).
    /// </summary>
    public static class MessageID
    {
        public const int Arma_ReinforceAttackNewFormation = ServerMsgDefine.SERVER_CUSTOMMSG_NEW_REGION + 2;
    }
}
