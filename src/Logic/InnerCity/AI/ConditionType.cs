namespace Civilization.Logic.InnerCity.AI
{
    /* 启用InCity
     * 所有角色状态
     * TimeSpace 空闲
     * SpecialPosition 领取奖励
     * BeClick 被点击
     */
    public enum ConditionType
    {
        /// <summary>
        /// TimeSpace is 0, so an unset condition field holds it.
        /// </summary>
        TimeSpace = 0,

        SpecialPosition = 1,

        BeClick = 2,

    }
}
