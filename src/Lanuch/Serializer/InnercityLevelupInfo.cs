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
        private List<int> mPreBuild;
        [SerializeField]
        private string mCostProperty;
        [SerializeField]
        private int mmChunkID;
        [SerializeField]
        private int mBuildType;

        public int Level { get { return mLevel; } }
        public int Time { get { return mTime; } }
        public List<int> PreBuild { get { return mPreBuild; } }
        public string CostProperty { get { return mCostProperty; } }
        public int mChunkID { get { return mmChunkID; } }
        public int BuildType { get { return mBuildType; } }
    }
}
