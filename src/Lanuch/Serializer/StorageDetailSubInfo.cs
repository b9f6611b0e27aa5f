/*
 * Has the same fields as StorageDetailInfo, a Level and four string Max values, but is a separate
 * type. Values from one type cannot be passed where the other is expected.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class StorageDetailSubInfo
    {
        /// <summary>
        /// No setters exist, so these values come only from deserialization.
        /// </summary>
        [SerializeField]
        private int mLevel;
        [SerializeField]
        private string mMaxCrop;
        [SerializeField]
        private string mMaxMetal;
        [SerializeField]
        private string mMaxStone;
        [SerializeField]
        private string mMaxWood;

        public int Level { get { return mLevel; } }
        public string MaxCrop { get { return mMaxCrop; } }
        public string MaxMetal { get { return mMaxMetal; } }
        public string MaxStone { get { return mMaxStone; } }
        public string MaxWood { get { return mMaxWood; } }
    }
}
