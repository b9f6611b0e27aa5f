/// <summary>
/// Click events of the reward list cells as the lists that hold them listen for them.
/// </summary>
public enum LoopScrollItemEventName
{
    WelfareScrollItemClick = WelfareScrollItem.GetRewardBtnClickEvent,
    ActivityAwardLoopScrollItemClick = ActivityAwardLoopScrollItem.ActivityAwardLoopScrollItemClickEvent,
}
