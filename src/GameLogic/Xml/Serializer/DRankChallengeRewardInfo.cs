/*
 * Reads one reward row for the rank challenge from XML. It parses DifficultID, ConditionNum,
 * RewardType and RewardID to integers and exposes them read-only, with no other logic.
 */
using static Civilization.GameLogic.API;
using Civilization.Lanuch.XML;
using UnityEngine;

namespace Civilization.GameLogic.Xml.Serializer 
{
	public class DRankChallengeRewardInfo : DInfoBase 
	{
        int mDifficultID;
        int mConditionNum;
        int mRewardType;
        int mRewardID;

		/// <summary>
		/// Each attribute is parsed once here through API.StringHelper.IntParse, and the fields are
		/// not changed afterwards.
		/// </summary>
		public DRankChallengeRewardInfo(XMLNode table) 
		{
            mDifficultID = API.StringHelper.IntParse(table.GetValue("@DifficultID"));
            mConditionNum = API.StringHelper.IntParse(table.GetValue("@ConditionNum"));
            mRewardType = API.StringHelper.IntParse(table.GetValue("@RewardType"));
            mRewardID = API.StringHelper.IntParse(table.GetValue("@RewardID"));
		}

        public int DifficultID
        {
            get { return mDifficultID; }
        }

        public int ConditionNum
        {
            get { return mConditionNum; }
        }

        public int RewardType
        {
            get { return mRewardType; }
        }

        public int RewardID
        {
            get { return mRewardID; }
        }
	}
}
