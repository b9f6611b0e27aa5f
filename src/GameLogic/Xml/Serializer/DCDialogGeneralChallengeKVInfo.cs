/*
 * Reads one XML row of dialog IDs for a general challenge round: the round number and the dialogs
 * for the start, a win, a failure, a draw and the all-failure outcome. Each value comes from the
 * attribute of the same name and cannot be changed after construction.
 */
using Civilization.Lanuch.Utils;
using static Civilization.GameLogic.API;
using Civilization.Lanuch.Serializer;
using Civilization.Lanuch.XML;
using UnityEngine;
using Civilization.Lanuch;


namespace Civilization.GameLogic.Xml.Serializer
{
    public class DCDialogGeneralChallengeKVInfo : DInfoBase
    {
        private int mRoundID;
        public int RoundID { get { return mRoundID; } }
        private int mBeginDialogID;
        public int BeginDialogID { get { return mBeginDialogID; } }
        private int mWinDialogID;
        public int WinDialogID { get { return mWinDialogID; } }
        private int mFailureDialogID;
        public int FailureDialogID { get { return mFailureDialogID; } }
        private int mDrawDialogID;
        public int DrawDialogID { get { return mDrawDialogID; } }
        private int mAllFailureDailogID;
        public int AllFailureDailogID { get { return mAllFailureDailogID; } }

        /// <summary>
        /// IntParse is given 0 as its default, so any ID that takes the default reads as 0 rather
        /// than raising an error.
        /// </summary>
        public DCDialogGeneralChallengeKVInfo(XMLNode table)
        {
			mRoundID = API.StringHelper.IntParse(table.GetValue("@RoundID"), 0);
			mBeginDialogID = API.StringHelper.IntParse(table.GetValue("@BeginDialogID"), 0);
			mWinDialogID = API.StringHelper.IntParse(table.GetValue("@WinDialogID"), 0);
			mFailureDialogID = API.StringHelper.IntParse(table.GetValue("@FailureDialogID"), 0);
			mDrawDialogID = API.StringHelper.IntParse(table.GetValue("@DrawDialogID"), 0);
			// The attribute name matches the property spelling exactly, so the XML column must use
			// that same spelling or the field falls back to 0.
			mAllFailureDailogID = API.StringHelper.IntParse(table.GetValue("@AllFailureDailogID"), 0);
        }

    }
}
