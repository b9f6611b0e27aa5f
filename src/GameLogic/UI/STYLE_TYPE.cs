/*
 * Style kinds numbered 1 to 5; zero is not a named member.
 */
namespace Civilization.GameLogic.UI
{
    public enum STYLE_TYPE
    {
        STYLE_TYPE_INNER = 1,
        STYLE_TYPE_OUTER = 2,
        STYLE_TYPE_WARFLAG = 3,
        STYLE_TYPE_SHIPFLAG = 4,
        STYLE_TYPE_MARCHFLAG = 5,
    }
}
