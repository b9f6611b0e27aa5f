/*
 * A deserialized row pairing a Level with a raw Output string.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class MillDetailSubInfo
    {
        [SerializeField]
        private int mLevel;
        [SerializeField]
        private string mOutput;

        public int Level { get { return mLevel; } }
        public string Output { get { return mOutput; } }
    }
}
