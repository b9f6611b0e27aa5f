/*
 * Serializable record pairing a level with an output string; the output is kept unparsed.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class FarmlandDetailSubInfo
    {
        [SerializeField]
        private int mLevel;
        [SerializeField]
        private string mOutput;

        public int Level { get { return mLevel; } }
        public string Output { get { return mOutput; } }
    }
}
