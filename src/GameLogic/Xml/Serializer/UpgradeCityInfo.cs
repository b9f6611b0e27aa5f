/*
 * Holds one row of the city upgrade table: an ID, a level and the caps that level grants. The caps
 * are city skill count, hero level, hero count and hero star level, plus a phases player info
 * count. The XMLNode constructor parses each value as an integer, passing 0 as the IntParse
 * default, and read-only properties expose them. The parameterless constructor leaves every field
 * at 0.
 */
using System;
using UnityEngine;
using System.Xml;
using System.Xml.Serialization;
using Civilization.Lanuch.Utils;
using Civilization.Lanuch.XML;
using static Civilization.GameLogic.API;

namespace Civilization.GameLogic.Xml.Serializer
{
    [Serializable]
    public class UpgradeCityInfo : DInfoBase
    {
        [SerializeField]
        private int mID = 0;
        [SerializeField]
        private int mLevel = 0;
        [SerializeField]
        private int mCitySkillCountsMax = 0;
        [SerializeField]
        private int mPhasesPlayerInfoCount = 0;
        [SerializeField]
        private int mMaxHeroLevel = 0;
        [SerializeField]
        private int mMaxHeroCounts = 0;
        [SerializeField]
        private int mMacHeroStarLevel = 0;

        public UpgradeCityInfo()
        {

        }

        /// <summary>
        /// Each attribute is read on its own, so one missing value gives 0 for that field only.
        /// </summary>
        public UpgradeCityInfo(XMLNode table)
        {
            // UpgradeCitySerializer finds rows by this ID rather than by Level.
            mID = API.StringHelper.IntParse(table.GetValue("@ID"), 0);
            mLevel = API.StringHelper.IntParse(table.GetValue("@Level"), 0);
            mCitySkillCountsMax = API.StringHelper.IntParse(table.GetValue("@CitySkillCountsMax"), 0);
            mPhasesPlayerInfoCount = API.StringHelper.IntParse(table.GetValue("@PhasesPlayerInfoCount"), 0);
            mMaxHeroLevel = API.StringHelper.IntParse(table.GetValue("@MaxHeroLevel"), 0);
            mMaxHeroCounts = API.StringHelper.IntParse(table.GetValue("@MaxHeroCounts"), 0);
            mMacHeroStarLevel = API.StringHelper.IntParse(table.GetValue("@MacHeroStarLevel"), 0);
        }




        public int ID
        {
            get
            {
                return this.mID;
            }
        }
        public int Level
        {
            get
            {
                return mLevel;
            }
        }

        /// <summary>
        /// Exposes mCitySkillCountsMax under the shorter name CitySkill.
        /// </summary>
        public int CitySkill
        {
            get
            {
                return mCitySkillCountsMax;
            }
        }

        public int PhasesPlayerInfoCount
        {
            get
            {
                return mPhasesPlayerInfoCount;
            }
        }

        public int MaxHeroLevel
        {
            get
            {
                return mMaxHeroLevel;
            }
        }

        public int MaxHeroCounts
        {
            get
            {
                return mMaxHeroCounts;
            }
        }

        public int MacHeroStarLevel
        {
            get
            {
                return mMacHeroStarLevel;
            }
        }

        
    }
}
