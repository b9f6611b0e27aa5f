namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Row clicks that the welfare panel's sub panels and menu pass on to it, under the ids their
    /// rows raise.
    /// </summary>
    public enum EventEnumDefine
    {
        ActivityMenuLoopScrollItemClick = WelfareMenuLoopScrollItem.WELFAREMENUCLICK,
        GetRewardBtnClick = WelfareScrollItem.GetRewardBtnClickEvent,
        ActivityAwardLoopScrollItemClick = ActivityAwardLoopScrollItem.ActivityAwardLoopScrollItemClickEvent,
    }
}
