using Civilization.GameLogic.Define;

namespace Civilization.GameLogic
{
    /// <summary>
    /// The army red point's notice: the new-notify message, whose type 1 is the recruit queue.
    /// </summary>
    public enum SPSubMessage
    {
        SPSUB_MSG_RECRUIT_SAVE_TIME_IN_QUEUE = ServerMsgDefine.SERVER_CUSTOMMSG_NEW_NOTIFY,
    }
}
