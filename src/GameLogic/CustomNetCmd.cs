using Civilization.GameLogic.Define;

namespace Civilization.GameLogic
{
    /// <summary>
    /// Assistant hero notices as ServerMsgDefine numbers them.
    /// </summary>
    public enum CustomNetCmd
    {
        SC_NOTIFY_AJ_ADD = ServerMsgDefine.SERVER_CUSTOMMSG_AJ_SEL_JOB_SUCCEED,
        SC_NOTIFY_AJ_UPDATE = ServerMsgDefine.SERVER_CUSTOMMSG_AJ_SKILL_UPDATE,
        SC_NOTIFY_AJ_POS_ADD = ServerMsgDefine.SERVER_CUSTOMMSG_CHANGE_JOB_SUCCEED,
    }
}
