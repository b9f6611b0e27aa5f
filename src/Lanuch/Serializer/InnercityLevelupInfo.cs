/*
 * A deserialized upgrade row for one building type at one Level, giving its Time, PreBuild list
 * and CostProperty. Unity fills every field except mChunkID.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class InnercityLevelupInfo
    {
        [SerializeField]
        private int mLevel;
        [SerializeField]
        private int mTime;
        [SerializeField]
        private List<II_ItemInfo> mPreBuild;
        [SerializeField]
        private ConfigResource mCostProperty;
        [SerializeField]
        private int mBuildType;

        public int Level { get { return mLevel; } }
        public int Time { get { return mTime; } }
        public List<II_ItemInfo> PreBuild { get { return mPreBuild; } }
        public ConfigResource CostProperty { get { return mCostProperty; } }
        /// <summary>
        /// An auto-property with no [SerializeField], so Unity serialization leaves it at 0. It is
        /// the only member with a public setter, and it holds a value only if code assigns one.
        /// </summary>
        public int mChunkID { get; set; }
        public int BuildType { get { return mBuildType; } }
    }
}
