/*
 * A row keyed by PointID giving a SuperPoint and a NormalPoint amount, both read-only integers.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class HeroPointInfo
    {
        [SerializeField]
        private int mSuperPoint;
        [SerializeField]
        private int mNormalPoint;
        [SerializeField]
        private int mPointID;

        public int SuperPoint { get { return mSuperPoint; } }
        public int NormalPoint { get { return mNormalPoint; } }
        public int PointID { get { return mPointID; } }
    }
}
