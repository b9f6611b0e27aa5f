using Civilization.GameLogic.Define;

namespace Civilization.Launch.Network
{
    /// <summary>
    /// Custom messages of the task system sent to the server.
    /// </summary>
    public enum OpCommand
    {
        TaskOpt = ClientMsgDefine.CLIENT_CUSTOMMSG_TASK_MSG,
    }

    /// <summary>
    /// The operation a TaskOpt message asks for, its first value.
    /// </summary>
    public enum TaskOptType
    {
        /// <summary>
        /// Take a trade-house task: trade id, task id and the army's UID follow.
        /// </summary>
        CSApplyTask = 1,
    }
}
