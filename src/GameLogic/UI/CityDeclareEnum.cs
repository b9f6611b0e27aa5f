/*
 * Declaration outcome in which only OK is positive and only Cancel is negative.
 */
namespace Civilization.GameLogic.UI
{
    public enum CityDeclareEnum
    {
        OK = 1,
        Unable = 0,
        Cancel = -1,
    }
}
