/*
 * Source kinds numbered 0 to 2, with PreBuild as the default.
 */
namespace Civilization.GameLogic.UI
{
    public enum eFromSouce
    {
        PreBuild = 0,      // 提前构建
        BuildQueue = 1,      // 建造
        Resource = 2,      // 资源
    }
}
