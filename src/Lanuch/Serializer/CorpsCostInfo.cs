using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class CorpsCostInfo
    {
        [SerializeField]
        private string mCostRes;
        [SerializeField]
        private int mSoldierType;

        public string CostRes { get { return mCostRes; } }
        public int SoldierType { get { return mSoldierType; } }
    }
}
