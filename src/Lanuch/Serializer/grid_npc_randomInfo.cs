/*
 * Describes a random NPC group: grid_npc_randomInfo holds an ID, type, level, soldier level, count
 * and an array of NPCPropertyInfo, and each NPCPropertyInfo pairs a config ID with a weight. The
 * class stores the weights but does no weighted selection itself.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class grid_npc_randomInfo
    {
        [SerializeField]
        private int mID;
        [SerializeField]
        private int mType;
        [SerializeField]
        private int mLevel;
        [SerializeField]
        private int mSoldierLevel;
        [SerializeField]
        private int mCount;
        [SerializeField]
        private NPCPropertyInfo[] mArrays;

        public int ID { get { return mID; } }
        public int Type { get { return mType; } }
        public int Level { get { return mLevel; } }
        public int SoldierLevel { get { return mSoldierLevel; } }
        public int Count { get { return mCount; } }
        public NPCPropertyInfo[] Arrays { get { return mArrays; } }
    }

    [System.Serializable]
    public class NPCPropertyInfo
    {
        [SerializeField]
        private int mConfig;
        /// <summary>
        /// Weights are plain ints; nothing here checks them for zero, negatives or a nonzero total.
        /// </summary>
        [SerializeField]
        private int mWeight;

        public int Config { get { return mConfig; } }
        public int Weight { get { return mWeight; } }
    }
}
