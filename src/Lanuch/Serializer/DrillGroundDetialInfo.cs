/*
 * Read-only serializable record pairing a level number with an army count; Unity fills the private
 * fields and the getters only return them.
 */
using System;
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [Serializable]
    public class DrillGroundDetialInfo
    {
        [SerializeField]
        private int mLevel;

        [SerializeField]
        private int mArmyCount;

        public int Level { get { return mLevel; } }
        public int ArmyCount { get { return mArmyCount; } }
    }
}
