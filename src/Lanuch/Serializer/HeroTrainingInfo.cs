/*
 * A deserialized hero training row read through read-only getters. CostCoin is a long while the
 * other numbers are int, so it can hold costs beyond the int range.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class HeroTrainingInfo
    {
        [SerializeField]
        private long mCostCoin;
        [SerializeField]
        private int mGetExpNew;
        [SerializeField]
        private string mCostRes;
        [SerializeField]
        private int mCampLevel;

        public long CostCoin { get { return mCostCoin; } }
        public int GetExpNew { get { return mGetExpNew; } }
        public string CostRes { get { return mCostRes; } }
        public int CampLevel { get { return mCampLevel; } }
    }
}
