/*
 * Sub-message IDs numbered implicitly 0 to 2, so member order must match the agreed protocol
 * values.
 */
namespace Civilization.GameLogic.UI
{
    internal enum AutoDefenType  // 与协议开发协商好的发包子协议 IDs
    {
        CS_SUB_MSG_RANDOM_TARGET,               // 境界切换时的随机目标
        CS_SUB_MSG_CHALLENGE,                       // 挑战
        CS_SUB_MSG_AUTO_DEFEND_SETTING,         // 挂机设置
    }
}
