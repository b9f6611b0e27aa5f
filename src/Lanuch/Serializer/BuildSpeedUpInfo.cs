using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class BuildSpeedUpInfo
    {
        [SerializeField]
        private string mOptionTitle;
        [SerializeField]
        private string mOptionDesc;
        [SerializeField]
        private int mCount;
        [SerializeField]
        private int mType;
        [SerializeField]
        private string mPicID;
        [SerializeField]
        private int mCost;
        [SerializeField]
        private string mBackIGround;
        [SerializeField]
        private long mTime;
        [SerializeField]
        private int mID;
        [SerializeField]
        private string mConfigID;

        /// <summary>
        /// Unity needs this constructor to deserialize the row.
        /// </summary>
        public BuildSpeedUpInfo() { }

        /// <summary>
        /// An entry made by the panel rather than read from the table, such as the instant finish
        /// for diamonds.
        /// </summary>
        public BuildSpeedUpInfo(int id, int cost, string optionTitle, string optionDesc, int count)
        {
            mID = id;
            mCost = cost;
            mOptionTitle = optionTitle;
            mOptionDesc = optionDesc;
            mCount = count;
        }

        public string OptionTitle { get { return mOptionTitle; } }
        public string OptionDesc { get { return mOptionDesc; } }
        public int Count { get { return mCount; } }
        public int Type { get { return mType; } }
        public string PicID { get { return mPicID; } }
        public int Cost { get { return mCost; } }
        public string BackIGround { get { return mBackIGround; } }
        public long Time { get { return mTime; } }
        public int ID { get { return mID; } }
        public string ConfigID { get { return mConfigID; } }

        /// <summary>
        /// The number of the speed-up item that the player holds, set when it changes.
        /// </summary>
        public void UpdateCount(int count)
        {
            mCount = count;
        }
    }
}
