/*
 * The cost of training one soldier type: a time, a ConfigResource amount of resources, and the
 * SoldierType that CorpsCostSerializer uses as the lookup key.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class CorpsCostInfo
    {
        [SerializeField]
        private int mCostTime;
        [SerializeField]
        private ConfigResource mCostRes;
        [SerializeField]
        private int mSoldierType;

        public ConfigResource CostRes { get { return mCostRes; } }
        public int SoldierType { get { return mSoldierType; } }
        public int CostTime { get { return mCostTime; } }
    }
}
