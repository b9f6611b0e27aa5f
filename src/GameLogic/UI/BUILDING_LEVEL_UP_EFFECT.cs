namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Rows of a fort's level-up effect list, keyed in the order the upgrade panel fills them.
    /// </summary>
    public enum BUILDING_LEVEL_UP_EFFECT
    {
        /// <summary>
        /// 据点等级提示
        /// </summary>
        LevelTips = 0,
        /// <summary>
        /// 驻扎上限
        /// </summary>
        StationedCapacity = 1,
        /// <summary>
        /// 据点坚固度
        /// </summary>
        Hardness = 2,
    }
}
