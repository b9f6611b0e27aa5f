/*
 * One broadcast row with a string ID, a priority, a count and a Timer kept as text, all exposed
 * read-only.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class SystemBroadCastInfo
    {
        /// <summary>
        /// ID is text, so SystemBroadCastSerializer matches it with string equality.
        /// </summary>
        [SerializeField]
        private string mID;
        [SerializeField]
        private int mPriority;
        [SerializeField]
        private int mCount;
        [SerializeField]
        private string mTimer;

        public int Priority { get { return mPriority; } }
        public int Count { get { return mCount; } }
        public string Timer { get { return mTimer; } }
        public string ID { get { return mID; } }
    }
}
