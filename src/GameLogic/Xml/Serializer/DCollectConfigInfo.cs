/*
 * Reads one collection config row: its type, maximum count, time cost, a list of base experience
 * values with an additive amount, a resource multiplier, a soldier factor, a reward ID and a main
 * ID string. All fields are set in the constructor and exposed read-only.
 */
using System;
using System.Collections.Generic;
using Civilization.Lanuch.Utils;
using static Civilization.GameLogic.API;
using Civilization.Lanuch.Serializer;
using Civilization.Lanuch.XML;
using UnityEngine;
using Civilization.Lanuch;


namespace Civilization.GameLogic.Xml.Serializer
{
    public class DCollectConfigInfo : DInfoBase
    {
        private int mID;
        public int ID { get { return mID; } }
        private int mType;
        public int Type { get { return mType; } }
        private int mMaxCount;
        public int MaxCount { get { return mMaxCount; } }
        private int mTimeCost;
        public int TimeCost { get { return mTimeCost; } }
        private List<int> mExpBase;
        /// <summary>
        /// ExpBase is the only list field, parsed by ParseInt32List with a comma separator. The
        /// getter returns the list itself, so a caller can change its contents.
        /// </summary>
        public List<int> ExpBase { get { return mExpBase; } }
        private int mExpAdd;
        public int ExpAdd { get { return mExpAdd; } }
        private float mResMul;
        public float ResMul { get { return mResMul; } }
        private int mResSoldierFactor;
        public int ResSoldierFactor { get { return mResSoldierFactor; } }
        private int mRewardID;
        public int RewardID { get { return mRewardID; } }
        private string mMainID;
        public string MainID { get { return mMainID; } }

        public DCollectConfigInfo(XMLNode table)
        {
			mID = API.StringHelper.IntParse(table.GetValue("@ID"), 0);
			mType = API.StringHelper.IntParse(table.GetValue("@Type"), 0);
			mMaxCount = API.StringHelper.IntParse(table.GetValue("@MaxCount"), 0);
			mTimeCost = API.StringHelper.IntParse(table.GetValue("@TimeCost"), 0);
			mExpBase = ParseInt32List( table.GetValue("@ExpBase"),',');
			mExpAdd = API.StringHelper.IntParse(table.GetValue("@ExpAdd"), 0);
			// ResMul is the only float field and takes 0 as its default. The other numeric fields
			// are ints.
			mResMul = API.StringHelper.FloatParse(table.GetValue("@ResMul"), 0);
			mResSoldierFactor = API.StringHelper.IntParse(table.GetValue("@ResSoldierFactor"), 0);
			mRewardID = API.StringHelper.IntParse(table.GetValue("@RewardID"), 0);
			mMainID = table.GetValue("@MainID");
        }

    }
}
