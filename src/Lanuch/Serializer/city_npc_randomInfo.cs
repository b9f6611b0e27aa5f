using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    /// <summary>
    /// The defenders of a city type at a level: how many NPC armies, and the army configs they are
    /// drawn from with their weights.
    /// </summary>
    [System.Serializable]
    public class city_npc_randomInfo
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
}
