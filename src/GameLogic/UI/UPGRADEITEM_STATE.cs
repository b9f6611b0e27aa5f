/*
 * Upgrade item states explicitly numbered 0 to 4, with NONE as the default.
 */
namespace Civilization.GameLogic.UI
{
    public enum UPGRADEITEM_STATE
    {
        NONE = 0,
        SATISFY = 1,       // 满足 
        SPEED_UP = 2,      // 加速
        GET_MORE = 3,      // 获取更多
        PRE_BUILD = 4,     // 预先建造
    }
}
