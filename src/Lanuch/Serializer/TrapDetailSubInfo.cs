/*
 * One serialized trap level entry holding a level and a description string, with getters only.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class TrapDetailSubInfo
    {
        [SerializeField]
        private int mLevel;
        [SerializeField]
        private string mTrapDes;

        public int Level { get { return mLevel; } }
        public string TrapDes { get { return mTrapDes; } }
    }
}
