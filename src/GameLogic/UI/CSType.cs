/*
 * Five categories 0 to 4, with -1 as none and CST_MAX equal to their count.
 */
namespace Civilization.GameLogic.UI
{
    public enum CSType
    {
        CST_NONE = -1,
        CST_ATKCITY = 0,
        CST_EXPLOIT = 1,
        CST_COPPRE = 2,
        CST_SILVER = 3,
        CST_ARENA = 4,
        CST_MAX = 5,
    }
}
