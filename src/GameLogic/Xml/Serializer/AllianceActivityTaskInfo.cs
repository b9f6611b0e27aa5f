/*
 * Holds one row of alliance activity task config built from an XMLNode. The row has three string
 * IDs, a list of drop group IDs and three integer ranges, for win score, lose score and exploit.
 * Each range is text split on '-', and the constructor turns it into a min and max pair. Callers
 * read all values back through read-only properties, and nothing changes them after construction.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Civilization.Lanuch.Utils;
using Civilization.Lanuch.XML;
using UnityEngine;

namespace Civilization.GameLogic.Xml.Serializer
{
    /// <summary>
    /// 联盟活动任务
    /// </summary>
    [Serializable]
    public class AllianceActivityTaskInfo : DInfoBase
    {
        [SerializeField]
        private string mID = null;
        [SerializeField]
        private string mDescID = null;
        [SerializeField]
        private string mRewardID = null;

        /// <summary>
        /// Each block below writes only its own pair of fields, so their order does not matter. The
        /// field initializers further down run before this body despite their position, so they
        /// never overwrite what it sets.
        /// </summary>
        public AllianceActivityTaskInfo(XMLNode table)
        {
            mID = table.GetValue("@ID");
            mDescID = table.GetValue("@DescID");
            mRewardID = table.GetValue("@RewardID");
            // DropGroupID is the only value without a serialized backing field. It is filled from
            // the raw text and ',' through ParseInt32List.
            DropGroupID = ParseInt32List(table.GetValue("@DropGroupID"), ',');
            string winStr = table.GetValue("@WinScore");
            // An empty or missing WinScore skips the block and leaves both bounds at 0.
            if (!string.IsNullOrEmpty(winStr))
            {
                string[] battlescring = winStr.Split('-');
                if (null != battlescring)
                {
                    // Two parts give a closed range: "100-200" sets min 100 and max 200.
                    if (2 == battlescring.Length)
                    {
                        mMinWinScore = API.StringHelper.IntParse(battlescring[0], 0);
                        mMaxWinScore = API.StringHelper.IntParse(battlescring[1], 0);
                    }
                    else if (1 == battlescring.Length)
                    {
                        // A single part has no upper bound, so "100" sets min 100 and max
                        // int.MaxValue. Any other part count, such as "1-2-3", matches neither
                        // branch and leaves both bounds at 0.
                        mMinWinScore = API.StringHelper.IntParse(battlescring[0], 0);
                        mMaxWinScore = int.MaxValue;
                    }
                }
            }

            string loseStr = table.GetValue("@LostScore");;
            // LostScore follows the WinScore rule: "a-b" is closed, "a" is open above through
            // int.MaxValue, and empty leaves 0 and 0.
            if (!string.IsNullOrEmpty(loseStr))
            {
                string[] battlescring = loseStr.Split('-');
                if (null != battlescring)
                {
                    if (2 == battlescring.Length)
                    {
                        mMinLoseScore = API.StringHelper.IntParse(battlescring[0], 0);
                        mMaxLoseScore = API.StringHelper.IntParse(battlescring[1], 0);
                    }
                    else if (1 == battlescring.Length)
                    {
                        mMinLoseScore = API.StringHelper.IntParse(battlescring[0], 0);
                        mMaxLoseScore = int.MaxValue;
                    }
                }
            }

            string exploit = table.GetValue("@Exploit");
            // Exploit is split the same way. For example "5" gives min 5 and max int.MaxValue.
            if (!string.IsNullOrEmpty(exploit))
            {
                string[] battlescring = exploit.Split('-');
                if (null != battlescring)
                {
                    if (2 == battlescring.Length)
                    {
                        mMinExploit = API.StringHelper.IntParse(battlescring[0], 0);
                        mMaxExploit = API.StringHelper.IntParse(battlescring[1], 0);
                    }
                    else if (1 == battlescring.Length)
                    {
                        mMinExploit = API.StringHelper.IntParse(battlescring[0], 0);
                        mMaxExploit = int.MaxValue;
                    }
                }
            }
        }

        /// <summary>
        /// The bounds default to 0, which is what a missing or malformed range leaves in place.
        /// Only the single-value form sets a max to int.MaxValue.
        /// </summary>
        private int mMinWinScore = 0;

        private int mMaxWinScore = 0;

        private int mMinLoseScore = 0;

        private int mMaxLoseScore = 0;

        private int mMinExploit = 0;

        private int mMaxExploit = 0;

        public string ID
        {
            get
            {
                return this.mID;
            }
        }

        public string DescID
        {
            get
            {
                return this.mDescID;
            }
        }

        public string RewardID
        {
            get
            {
                return this.mRewardID;
            }
        }

        public int MinWinScore
        {
            get
            {
                return this.mMinWinScore;
            }
        }

        public int MaxWinScore
        {
            get
            {
                return this.mMaxWinScore;
            }
        }

        public int MinLoseScore
        {
            get
            {
                return this.mMinLoseScore;
            }
        }

        public int MaxLoseScore
        {
            get
            {
                return this.mMaxLoseScore;
            }
        }
        public int MinExploit
        {
            get
            {
                return this.mMinExploit;
            }
        }

        public int MaxExploit
        {
            get
            {
                return this.mMaxExploit;
            }
        }

        /// <summary>
        /// The setter is private, so only the constructor assigns the list.
        /// </summary>
        public List<int> DropGroupID { get; private set; }
    }
}
