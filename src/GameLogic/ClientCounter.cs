using Civilization.GameLogic.Define;

namespace Civilization.GameLogic
{
    /// <summary>
    /// Counters read from a data view, numbered by the view they count.
    /// </summary>
    public static class ClientCounter
    {
        public enum OnlyView
        {
            BASE_COUNTER_VIEW_ARMY_NUM = DataViewNameDefine.VIEWPORT_ARMY,
        }
    }
}
