/*
 * One stone row tying a level to a StoneSpeedAdd value, kept as a string and exposed read-only.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class StoneFacDetailInfo
    {
        [SerializeField]
        private int mLevel;
        [SerializeField]
        private string mStoneSpeedAdd;

        public int Level { get { return mLevel; } }
        public string StoneSpeedAdd { get { return mStoneSpeedAdd; } }
    }
}
