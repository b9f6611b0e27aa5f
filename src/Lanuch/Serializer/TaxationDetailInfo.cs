/*
 * One serialized taxation level entry: the level and its ratio, kept as an unparsed string.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class TaxationDetailInfo
    {
        [SerializeField]
        private int mLevel;
        [SerializeField]
        private string mTaxtionRatio;

        public int Level { get { return mLevel; } }
        public string TaxtionRatio { get { return mTaxtionRatio; } }
    }
}
