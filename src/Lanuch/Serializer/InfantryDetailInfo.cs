/*
 * A deserialized infantry row keyed by Level. Res and Time stay raw strings, and this class
 * converts neither to a number.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class InfantryDetailInfo
    {
        [SerializeField]
        private int mLevel;
        [SerializeField]
        private string mRes;
        [SerializeField]
        private string mTime;

        public int Level { get { return mLevel; } }
        public string Res { get { return mRes; } }
        public string Time { get { return mTime; } }
    }
}
