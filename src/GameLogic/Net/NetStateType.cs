/*
 * Network connection kinds: none, WIFI, or the GPRS2 to GPRS4 mobile levels.
 */
namespace Civilization.GameLogic.Net
{
    public enum NetStateType
    {
        NONE = 0,
        WIFI = 1,
        GPRS2 = 2,
        GPRS3 = 3,
        GPRS4 = 4,
    }
}
