using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class CorpsCostInfo
    {
        [SerializeField]
        private int mCostTime;
        [SerializeField]
        private int mID;
        [SerializeField]
        private ConfigResource mCostRes;
        [SerializeField]
        private int mSoldierType;

        public ConfigResource CostRes { get { return mCostRes; } }
        public int SoldierType { get { return mSoldierType; } }
        public int ID { get { return mID; } }
        public int CostTime { get { return mCostTime; } }
    }
}
