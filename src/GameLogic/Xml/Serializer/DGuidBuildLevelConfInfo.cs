/*
 * Turns one XML row into a read-only record of a building level. The constructor reads every
 * attribute once: integers go through API.StringHelper.IntParse and item lists go through the
 * inherited ParseListII. The properties then return those values unchanged. No member writes to a
 * field after the constructor has finished.
 */
using static Civilization.GameLogic.API;
using Civilization.Lanuch.Serializer;
using Civilization.Lanuch.XML;
using System.Collections.Generic;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DGuidBuildLevelConfInfo : DInfoBase
    {
        private int mID;
        private int mCityType;
        private int mLevel;
        private int mGuildLevelLimit;
        /// <summary>
        /// Holds cost entries from the ConsTab attribute, split on commas. Each non-empty segment
        /// becomes one II_ItemInfo through its SetValue. The list is never null once built, at
        /// worst empty.
        /// </summary>
        private List<II_ItemInfo> mConsTab;
        private int mLevelUpTime;
        private int mBuffID;
        private int mArmyCapa;
        private int mMaxDur;
        /// <summary>
        /// Holds era limits from the EraLimit attribute. They are also comma-separated but are
        /// stored as IS_ItemInfo entries, and like the other lists this one is never null.
        /// </summary>
        private List<IS_ItemInfo> mEraLimit;
        private int mBattleBuff;
        private int mBattleBuffRange;
        private int mBattleBuffTerrain;
        private int mAreaBuffID;
        private int mBuildConsOrder;
        private int mLevelUpConsOrder;
        /// <summary>
        /// Reads all integer columns first and the three consume lists last. The order does not
        /// matter, because no step reads a value set by another.
        /// </summary>
        public DGuidBuildLevelConfInfo(XMLNode table)
        {
            this.mID = API.StringHelper.IntParse(table.GetValue("@ID"), 0);
            this.mCityType = API.StringHelper.IntParse(table.GetValue("@CityType"), 0);
            this.mLevel = API.StringHelper.IntParse(table.GetValue("@Level"), 0);
            this.mGuildLevelLimit = API.StringHelper.IntParse(table.GetValue("@GuildLevelLimit"), 0);
            // ConsTab and EraLimit use ',' as the separator, while the three consume lists below
            // use ';'. So a comma inside one of those cells stays within a single segment and
            // reaches SetValue intact.
            this.mConsTab = this.ParseListII<II_ItemInfo>(table.GetValue("@ConsTab"), ',');
            this.mLevelUpTime = API.StringHelper.IntParse(table.GetValue("@LevelUpTime"), 0);
            this.mBuffID = API.StringHelper.IntParse(table.GetValue("@BuffID"), 0);
            this.mArmyCapa = API.StringHelper.IntParse(table.GetValue("@ArmyCapa"), 0);
            this.mMaxDur = API.StringHelper.IntParse(table.GetValue("@MaxDur"), 0);
            this.mEraLimit = this.ParseListII<IS_ItemInfo>(table.GetValue("@EraLimit"), ',');
            this.mBattleBuff = API.StringHelper.IntParse(table.GetValue("@BattleBuff"), 0);
            this.mBattleBuffRange = API.StringHelper.IntParse(table.GetValue("@BattleBuffRange"), 0);
            this.mBattleBuffTerrain = API.StringHelper.IntParse(table.GetValue("@BattleBuffTerrain"), 0);
            this.mAreaBuffID = API.StringHelper.IntParse(table.GetValue("@AreaBuffID"), 0);
            this.mBuildConsOrder = API.StringHelper.IntParse(table.GetValue("@BuildConsOrder"), 0);
            this.mLevelUpConsOrder = API.StringHelper.IntParse(table.GetValue("@LevelUpConsOrder"), 0);

            // Upgrade resource costs are split on ';'. Any empty segment that Split returns is
            // skipped by ParseListII, not turned into an item.
            UpgradeResourceConsume = ParseListII<II_ItemInfo>(table.GetValue("@UpgradeResourceConsume"), ';');

            UpgradeCapitalConsume = ParseListII<II_ItemInfo>(table.GetValue("@UpgradeCapitalConsume"), ';');

            // ItemConsume holds SI_ItemInfo entries, a different item type from the two upgrade
            // lists, but it is parsed from the same ';'-separated format.
            ItemConsume = ParseListII<SI_ItemInfo>(table.GetValue("@ItemConsume"), ';');
        }
        public int ID
        {
            get
            {
                return this.mID;
            }
        }
        public int CityType
        {
            get
            {
                return this.mCityType;
            }
        }
        public int Level
        {
            get
            {
                return this.mLevel;
            }
        }
        public int GuildLevelLimit
        {
            get
            {
                return this.mGuildLevelLimit;
            }
        }
        public List<II_ItemInfo> ConsTab
        {
            get
            {
                return this.mConsTab;
            }
        }
        public int LevelUpTime
        {
            get
            {
                return this.mLevelUpTime;
            }
        }
        public int BuffID
        {
            get
            {
                return this.mBuffID;
            }
        }
        public int ArmyCapa
        {
            get
            {
                return this.mArmyCapa;
            }
        }
        public int MaxDur
        {
            get
            {
                return this.mMaxDur;
            }
        }
        public List<IS_ItemInfo> EraLimit
        {
            get
            {
                return this.mEraLimit;
            }
        }
        public int BattleBuff
        {
            get
            {
                return this.mBattleBuff;
            }
        }
        public int BattleBuffRange
        {
            get
            {
                return this.mBattleBuffRange;
            }
        }
        public int BattleBuffTerrain
        {
            get
            {
                return this.mBattleBuffTerrain;
            }
        }
        public int AreaBuffID
        {
            get
            {
                return this.mAreaBuffID;
            }
        }
        public int BuildConsOrder
        {
            get
            {
                return this.mBuildConsOrder;
            }
        }
        public int LevelUpConsOrder
        {
            get
            {
                return this.mLevelUpConsOrder;
            }
        }
        /// <summary>
        /// These three lists are assigned only in the constructor, through their private setters.
        /// </summary>
        public List<II_ItemInfo> UpgradeResourceConsume { get; private set; }

        public List<II_ItemInfo> UpgradeCapitalConsume { get; private set; }
        public List<SI_ItemInfo> ItemConsume { get; private set; }
    }
}
