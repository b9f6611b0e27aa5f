/*
 * One serialized tower level entry holding a level and a description string, with getters only.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class TowerDetailSubInfo
    {
        [SerializeField]
        private int mLevel;
        [SerializeField]
        private string mTowerDes;

        public int Level { get { return mLevel; } }
        public string TowerDes { get { return mTowerDes; } }
    }
}
