/*
 * Holds one alliance building row read from an XMLNode. The constructor looks up every attribute
 * by its '@'-prefixed key. Numeric attributes become ints through API.StringHelper.IntParse, and
 * the two item lists are built by the base class's ParseListII. Text attributes are kept as raw
 * strings. Values are exposed through get-only properties and are not reassigned after
 * construction. CanBuild is the exception: it is not taken from the table, starts true and can be
 * set by callers.
 */
using System.Collections.Generic;
using Civilization.Lanuch.Serializer;
using Civilization.Lanuch.XML;
using UnityEngine;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DAllianceBuildInfo : DInfoBase
    {
        /// <summary>
        /// Alliance city types whose names come from the world area table (as CityType's A, B
        /// and S cities).
        /// </summary>
        public enum CityTypes
        {
            CITY_FORTRESS = 6,
            CITY_PASSES = 7,
            CITY_CORE = 8,
        }

        private int mID;
        private int mType;
        private string mName;
        private List<II_ItemInfo> mLevelProp;
        private int mCanLevelUp;
        private int mCanTans;
        private int mMaxDur;
        private int mMaxBuildArmy;
        private int mSingleProvinceCountsMax;
        private int mSelfProvinceLimit;
        private int mAreaCountsMax;
        private int mBuffID;
        private int mArmySoliders;
        private int mGuildLevelLimit;
        /// <summary>
        /// Parsed the same way as mLevelProp but with IS_ItemInfo elements, so the two lists are
        /// different types and cannot be swapped.
        /// </summary>
        private List<IS_ItemInfo> mWorldTrend;
        /// <summary>
        /// These six fields keep the attribute text unparsed, including EffectID and NeedRes, so
        /// any conversion is left to the code that reads them.
        /// </summary>
        private string mTextureName;
        private string mDesc;
        private string mCondition;
        private string mEffectID;
        private string mNeedRes;
        private string mConsumeText;
        private int mAreaBuffID;
        /// <summary>
        /// Stored as ints, not bools; the constructor does not limit them to 0 or 1.
        /// </summary>
        private int mNoCity;
        private int mHideBuild;

        /// <summary>
        /// SerializeField lets Unity's serializer include this private field. Because no table
        /// attribute feeds it, every new instance starts with CanBuild true.
        /// </summary>
        [SerializeField]
        private bool mCanBuild = true;

        /// <summary>
        /// Reads each attribute exactly once. Whatever IntParse returns for a missing or malformed
        /// value is stored as it is, and no range or consistency checks are made between fields.
        /// </summary>
        public DAllianceBuildInfo(XMLNode table)
        {
            mID = API.StringHelper.IntParse(table.GetValue("@ID"));
            mType = API.StringHelper.IntParse(table.GetValue("@Type"));
            mName = table.GetValue("@Name");
            mLevelProp = ParseListII<II_ItemInfo>(table.GetValue("@LevelProp"), ',');
            mCanLevelUp = API.StringHelper.IntParse(table.GetValue("@CanLevelUp"));
            mCanTans = API.StringHelper.IntParse(table.GetValue("@CanTans"));
            mMaxDur = API.StringHelper.IntParse(table.GetValue("@MaxDur"));
            mMaxBuildArmy = API.StringHelper.IntParse(table.GetValue("@MaxBuildArmy"));
            mSingleProvinceCountsMax = API.StringHelper.IntParse(table.GetValue("@SingleProvinceCountsMax"));
            mSelfProvinceLimit = API.StringHelper.IntParse(table.GetValue("@SelfProvinceLimit"));
            mAreaCountsMax = API.StringHelper.IntParse(table.GetValue("@AreaCountsMax"));
            mBuffID = API.StringHelper.IntParse(table.GetValue("@BuffID"));
            mArmySoliders = API.StringHelper.IntParse(table.GetValue("@ArmySoliders"));
            mGuildLevelLimit = API.StringHelper.IntParse(table.GetValue("@GuildLevelLimit"));
            mWorldTrend = ParseListII<IS_ItemInfo>(table.GetValue("@WorldTrend"), ',');
            mTextureName = table.GetValue("@TextureName");
            mDesc = table.GetValue("@Desc");
            mCondition = table.GetValue("@Condition");
            mEffectID = table.GetValue("@EffectID");
            mNeedRes = table.GetValue("@NeedRes");
            mConsumeText = table.GetValue("@ConsumeText");
            mAreaBuffID = API.StringHelper.IntParse(table.GetValue("@AreaBuffID"));
            mNoCity = API.StringHelper.IntParse(table.GetValue("@NoCity"));
            // DontShowInTheList, TransSoldier and BuildInSea are auto-properties with private
            // setters, so they are assigned here directly instead of through backing fields like
            // the rest.
            DontShowInTheList = API.StringHelper.IntParse(table.GetValue("@DontShowInTheList"));
            mHideBuild = API.StringHelper.IntParse(table.GetValue("@HideBuild"));
            TransSoldier = API.StringHelper.IntParse(table.GetValue("@TransSoldier"));
            BuildInSea = API.StringHelper.IntParse(table.GetValue("@BuildInSea"));
        }

        public int ID
        {
            get { return mID; }
        }

        public int Type
        {
            get { return mType; }
        }

        public string Name
        {
            get { return mName; }
        }

        public List<II_ItemInfo> LevelProp
        {
            get { return mLevelProp; }
        }

        public int CanLevelUp
        {
            get { return mCanLevelUp; }
        }

        public int CanTans
        {
            get { return mCanTans; }
        }

        public int MaxDur
        {
            get { return mMaxDur; }
        }

        public int MaxBuildArmy
        {
            get { return mMaxBuildArmy; }
        }

        public int SingleProvinceCountsMax
        {
            get { return mSingleProvinceCountsMax; }
        }

        public int SelfProvinceLimit
        {
            get { return mSelfProvinceLimit; }
        }

        public int AreaCountsMax
        {
            get { return mAreaCountsMax; }
        }

        public int BuffID
        {
            get { return mBuffID; }
        }

        public int ArmySoliders
        {
            get { return mArmySoliders; }
        }

        public int GuildLevelLimit
        {
            get { return mGuildLevelLimit; }
        }

        public List<IS_ItemInfo> WorldTrend
        {
            get { return mWorldTrend; }
        }

        public string TextureName
        {
            get { return mTextureName; }
        }

        public string Desc
        {
            get { return mDesc; }
        }

        public string Condition
        {
            get { return mCondition; }
        }

        public string EffectID
        {
            get { return mEffectID; }
        }

        public string NeedRes
        {
            get { return mNeedRes; }
        }

        public string ConsumeText
        {
            get { return mConsumeText; }
        }

        public int AreaBuffID
        {
            get { return mAreaBuffID; }
        }

        public int NoCity
        {
            get { return mNoCity; }
        }

        public int HideBuild
        {
            get { return mHideBuild; }
        }

        public int BuildInSea { get; private set; }

        public int DontShowInTheList { get; private set; }

        public int TransSoldier { get; private set; }

        public bool CanBuild
        {
            get { return mCanBuild; }
            set { mCanBuild = value; }
        }
    }
    
}
