/*
 * Same shape as FarmlandDetailSubInfo: a level and an unparsed output string, exposed read-only.
 */
using UnityEngine;
namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class FarmlanddetailInfo
    {
        [SerializeField]
        private int mLevel;
        [SerializeField]
        private string mOutput;

        public int Level { get { return mLevel; } }
        public string Output { get { return mOutput; } }
    }
}
