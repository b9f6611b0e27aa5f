/*
 * One serialized trade level entry: the level and its group count, stored as a string and not
 * parsed here.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class TradeDetailInfo
    {
        [SerializeField]
        private int mLevel;
        [SerializeField]
        private string mGroupCount;

        public int Level { get { return mLevel; } }
        public string GroupCount { get { return mGroupCount; } }
    }
}
