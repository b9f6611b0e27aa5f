using Civilization.Lanuch.Serializer;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// One row of the redeploy tips: its text, kind and second text, and the display settings of
    /// its kind read from the RedeployTips table.
    /// </summary>
    public class TipsInfo
    {
        private static int sTimerIndex = 0;

        public string Value;

        public RedeployTipsStyle.TipsInfoType Type;

        public string Standby;

        /// <summary>
        /// Rows flagged here are listed in the second tips panel.
        /// </summary>
        public bool bShowByAnotherSide;

        /// <summary>
        /// Whether the row's countdown is still running.
        /// </summary>
        public bool bTime;

        /// <summary>
        /// Name of the countdown timer of this row.
        /// </summary>
        public string strTime;

        public RedeployTipsInfo mTipsInfo;

        /// <summary>
        /// A placeholder row, overwritten once the tile details arrive.
        /// </summary>
        public TipsInfo() : this(string.Empty, RedeployTipsStyle.TipsInfoType.Separator, string.Empty, false)
        {
        }

        public TipsInfo(string value, RedeployTipsStyle.TipsInfoType type, string standby = "", bool showByAnotherSide = false)
        {
            Value = value;
            Type = type;
            Standby = standby;
            bShowByAnotherSide = showByAnotherSide;
            bTime = type == RedeployTipsStyle.TipsInfoType.AvoidWar || type == RedeployTipsStyle.TipsInfoType.DefendersRefresh;
            strTime = "RedeployTipsTime" + (++sTimerIndex);
        }

        /// <summary>
        /// Reads the display settings of this row's kind.
        /// </summary>
        public void SetData(RedeployTipsSerializer ser)
        {
            mTipsInfo = ser != null ? ser.GetTipsInfo((int)Type) : null;
        }
    }
}
