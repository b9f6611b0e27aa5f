/*
 * One level of castle detail: the level number and two strings, CastleTaxAdd and EffectDes, kept
 * as text exactly as serialized.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class CastleDetailInfo
    {
        [SerializeField]
        private int mLevel;
        [SerializeField]
        private string mCastleTaxAdd;
        [SerializeField]
        private string mEffectDes;

        public int Level { get { return mLevel; } }
        public string CastleTaxAdd { get { return mCastleTaxAdd; } }
        public string EffectDes { get { return mEffectDes; } }
    }
}
