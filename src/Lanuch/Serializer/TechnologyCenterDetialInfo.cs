/*
 * One serialized technology center level entry; the cost reduction and speed-up values are stored
 * as strings and are not parsed here, so callers must convert them.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class TechnologyCenterDetialInfo
    {
        [SerializeField]
        private int mLevel;
        [SerializeField]
        private string mTechCostReduce;
        [SerializeField]
        private string mTechSpeedUp;

        public int Level { get { return mLevel; } }
        public string TechCostReduce { get { return mTechCostReduce; } }
        public string TechSpeedUp { get { return mTechSpeedUp; } }
    }
}
