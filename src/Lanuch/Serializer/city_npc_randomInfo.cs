using System.Collections.Generic;
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class city_npc_randomInfo
    {
        [SerializeField]
        private List<int> mArrays;
        [SerializeField]
        private int mCount;
        [SerializeField]
        private int mID;
        [SerializeField]
        private int mType;
        [SerializeField]
        private int mLevel;
        [SerializeField]
        private int mSoldierLevel;

        public List<int> Arrays { get { return mArrays; } }
        public int Count { get { return mCount; } }
        public int ID { get { return mID; } }
        public int Type { get { return mType; } }
        public int Level { get { return mLevel; } }
        public int SoldierLevel { get { return mSoldierLevel; } }
    }
}
