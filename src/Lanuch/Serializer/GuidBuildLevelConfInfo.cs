/*
 * Read-only serializable record for one building level of a city type: guild level limit, an era
 * limit as IS_ItemInfo, costs as a list of II_ItemInfo, level-up time, buff ID, army capacity,
 * maximum durability, a model string and two text strings.
 */
using UnityEngine;
using System.Collections.Generic;
namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class GuidBuildLevelConfInfo
    {
        [SerializeField]
        private int mCityType;
        [SerializeField]
        private int mLevel;
        [SerializeField]
        private int mGuildLevelLimit;
        [SerializeField]
        private IS_ItemInfo mEraLimit;
        [SerializeField]
        private List<II_ItemInfo> mConsTab;
        [SerializeField]
        private int mLevelUpTime;
        [SerializeField]
        private int mBuffID;

        [SerializeField]
        private int mArmyCapa;

        [SerializeField]
        private int mMaxDur;

        [SerializeField]
        private string mMoudle;
        [SerializeField]
        private string mLevelText;
        [SerializeField]
        private string mLevelDesc;

        public int CityType { get { return mCityType; } }
        public int Level { get { return mLevel; } }
        public int GuildLevelLimit { get { return mGuildLevelLimit; } }
        public IS_ItemInfo EraLimit { get { return mEraLimit; } }
        /// <summary>
        /// Unlike FortConfigInfo, ConsTab here is the item list itself; the getter hands out that
        /// list, not a copy.
        /// </summary>
        public List<II_ItemInfo> ConsTab { get { return mConsTab; } }
        public int LevelUpTime { get { return mLevelUpTime; } }
        public int BuffID { get { return mBuffID; } }
        public int ArmyCapa { get { return mArmyCapa; } }
        public int MaxDur { get { return mMaxDur; } }
        /// <summary>
        /// Model reads mMoudle, so the serialized name differs from the getter name.
        /// </summary>
        public string Model { get { return mMoudle; } }
        public string LevelText { get { return mLevelText; } }
        public string LevelDesc { get { return mLevelDesc; } }
    }
}
