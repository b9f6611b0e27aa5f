/*
 * Serializable record keyed by Level, with HelpTimeReduce and HelpNumbers stored as strings rather
 * than numbers, so any numeric use needs parsing by the caller.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class EmbassyDetailInfo
    {
        [SerializeField]
        private int mLevel;
        [SerializeField]
        private string mHelpTimeReduce;
        [SerializeField]
        private string mHelpNumbers;

        public int Level { get { return mLevel; } }
        public string HelpTimeReduce { get { return mHelpTimeReduce; } }
        public string HelpNumbers { get { return mHelpNumbers; } }

    }
}
