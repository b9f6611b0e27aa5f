/*
 * String keys for an activity panel; as constants they are inlined into callers at compile time.
 */
namespace Civilization.GameLogic.UI
{
    public static class OperationActivityPanelStr
    {
        public const string ACTIVITYNAMESTRING = "ACTIVITYSTR";//活动名称
        public const string ACTIVITYOPENTIME = "ACTIVITYOPENTIME";//活动开启倒计时
    }
}
