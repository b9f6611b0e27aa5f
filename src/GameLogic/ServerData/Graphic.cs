using Civilization.GameLogic.Model;

namespace Civilization.GameLogic.ServerData
{
    /// <summary>
    /// Goods kinds of the recruit cost list, as ItemType numbers them: the four base resources
    /// the recruit panel shows with resource icons 1 to 4, then soldiers, coins and silver.
    /// </summary>
    public static class Graphic
    {
        public enum GoodsType
        {
            Type_Food = ItemType.Crop,
            Type_Wood = ItemType.Wood,
            Type_Iron = ItemType.Metal,
            Type_Money = ItemType.Stone,
            Type_Soldier = ItemType.Redif,
            Type_Gold = ItemType.Copper,
            Type_Jade = ItemType.Silver,
        }
    }
}
