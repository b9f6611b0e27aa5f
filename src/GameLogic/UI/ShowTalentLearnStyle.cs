/*
 * Talent list filters; COULD_LEARN is zero and therefore the default.
 */
namespace Civilization.GameLogic.UI
{
    public enum ShowTalentLearnStyle
    {
        COULD_LEARN = 0,
        HAS = 1,
        ALL = 2
    }
}
