/*
 * Reads one lottery wheel entry from XML: its lottery type, index, reward type, angle, hero, name,
 * count, item string and icon, each taken from the attribute of the same name and fixed after
 * construction.
 */
using System;
using Civilization.Lanuch.Utils;
using static Civilization.GameLogic.API;
using Civilization.Lanuch.Serializer;
using Civilization.Lanuch.XML;
using UnityEngine;
using Civilization.Lanuch;


namespace Civilization.GameLogic.Xml.Serializer
{
    public class DDrawRollsMainInfo : DInfoBase
    {
        private int mID;
        public int ID { get { return mID; } }
        private int mLotteryType;
        public int LotteryType { get { return mLotteryType; } }
        private int mIndex;
        public int Index { get { return mIndex; } }
        private int mRewardType;
        public int RewardType { get { return mRewardType; } }
        private int mAngle;
        public int Angle { get { return mAngle; } }
        private string mHero;
        public string Hero { get { return mHero; } }
        private string mName;
        public string Name { get { return mName; } }
        private int mNum;
        public int Num { get { return mNum; } }
        private string mItems;
        /// <summary>
        /// Items is kept as the unparsed attribute string and is not split into entries here.
        /// </summary>
        public string Items { get { return mItems; } }
        private string mIcon;
        public string Icon { get { return mIcon; } }

        public DDrawRollsMainInfo(XMLNode table)
        {
			mID = API.StringHelper.IntParse(table.GetValue("@ID"), 0);
			mLotteryType = API.StringHelper.IntParse(table.GetValue("@LotteryType"), 0);
			mIndex = API.StringHelper.IntParse(table.GetValue("@Index"), 0);
			mRewardType = API.StringHelper.IntParse(table.GetValue("@RewardType"), 0);
			// Angle, like the other numeric fields, is a whole number that takes 0 as its IntParse
			// default.
			mAngle = API.StringHelper.IntParse(table.GetValue("@Angle"), 0);
			mHero = table.GetValue("@Hero");
			mName = table.GetValue("@Name");
			mNum = API.StringHelper.IntParse(table.GetValue("@Num"), 0);
			mItems = table.GetValue("@Items");
			mIcon = table.GetValue("@Icon");
        }

    }
}
