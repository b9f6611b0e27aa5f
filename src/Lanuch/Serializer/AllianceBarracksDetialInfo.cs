/*
 * Holds one alliance barracks level row, the level and its reinforcement count, as read-only
 * serialized values.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class AllianceBarracksDetialInfo
    {
        [SerializeField]
        private int mLevel;
        [SerializeField]
        private int mReinforcementsCount;

        public int Level { get { return mLevel; } }
        public int ReinforcementsCount { get { return mReinforcementsCount; } }
    }
}
