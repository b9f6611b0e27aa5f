/*
 * Read-only serializable record for one fort level: ID, level and type, a consumption string and a
 * separate consumption item list, level-up time, buff ID and description, storage and army
 * capacity, an added durability value and a model string.
 */
using System.Collections.Generic;
using UnityEngine;
namespace Civilization.Lanuch.Serializer
{

    [System.Serializable]
    public class FortConfigInfo
    {
        [SerializeField]
        private int mID;
        [SerializeField]
        private int mLevel;
        [SerializeField]
        private int mType;
        [SerializeField]
        private string mConsTab;
        [SerializeField]
        private int mLevelUpTime;
        [SerializeField]
        private int mBuffID;

        [SerializeField]
        private int mStorgeCapa;
        [SerializeField]
        private int mArmyCapa;

        [SerializeField]
        private int mAddDur;

        [SerializeField]
        private string mMoudle;

        /// <summary>
        /// Consume holds items as II_ItemInfo entries while ConsTab keeps a string; the getter
        /// returns the list itself, not a copy.
        /// </summary>
        [SerializeField]
        private List<II_ItemInfo> mConsume;

        [SerializeField]
        private string mBuffDes;



        public int ID { get { return mID; } }
        public int Level { get { return mLevel; } }
        public int Type { get { return mType; } }
        public string ConsTab { get { return mConsTab; } }
        public int LevelUpTime { get { return mLevelUpTime; } }
        public int BuffID { get { return mBuffID; } }
        public int StorgeCapa { get { return mStorgeCapa; } }
        public int ArmyCapa { get { return mArmyCapa; } }
        public int AddDur { get { return mAddDur; } }
        /// <summary>
        /// Model reads the serialized field mMoudle; renaming that field would stop existing data
        /// from matching it.
        /// </summary>
        public string Model { get { return mMoudle; } }
        public List<II_ItemInfo> Consume { get { return mConsume; } }
        public string BuffDes { get { return mBuffDes; } }
    }
}
