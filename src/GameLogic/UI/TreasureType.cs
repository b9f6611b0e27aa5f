/*
 * Treasure kinds in which each TypeN member holds N minus 1, with None as 0.
 */
namespace Civilization.GameLogic.UI
{
    public enum TreasureType
    {
        None = 0,
        Type2 = 1,   //资源
        Type3 = 2,  //武将
        Type4 = 3,  //物品
    }
}
