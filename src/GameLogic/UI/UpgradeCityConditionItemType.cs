/*
 * Two condition kinds, 0 and 1, with Castle as the default.
 */
namespace Civilization.GameLogic.UI
{
    //主城升级条件或行营升级条件允许触发类型
    public enum UpgradeCityConditionItemType
    {
        Castle = 0,//主城
        Res = 1,//资源
    }
}
