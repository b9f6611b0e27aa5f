/*
 * Holds the name of the native battle library as a compile-time constant.
 */
namespace Civilization.GameLogic.Scene.Fight
{
    internal struct InteropUtil
    {
        public const string PLATFORM_DLL = "FsBattleDll";   // Android端的c++
    }
}
