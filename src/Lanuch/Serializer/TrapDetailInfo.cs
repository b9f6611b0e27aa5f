/*
 * One serialized trap level entry: the level and its description string, read-only after
 * serialization.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class TrapDetailInfo
    {
        [SerializeField]
        private int mLevel;
        [SerializeField]
        private string mTrapDes;

        public int Level { get { return mLevel; } }
        public string TrapDes { get { return mTrapDes; } }
    }
}
