/*
 * Holds the area table as a serialized array and gives two ways to find a row by ID.
 * GetInnercityRegionInfo scans the array each time, while GetDic builds an ID dictionary once and
 * then keeps returning that same dictionary.
 */
using Civilization.Lanuch.Utils;
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class AreaInfoRecSerializer : Serializer
    {
        public const string FileName = "AreaInfoRec";

        [SerializeField]
        private AreaInfoRecInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

        /// <summary>
        /// Linear scan that returns the first non-null row whose ID equals key, or null when the
        /// array is null or there is no match.
        /// </summary>
        public AreaInfoRecInfo GetInnercityRegionInfo(int key)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i] != null && mArrays[i].ID == key)
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Cache filled by GetDic; it stays null until the first call that finds a non-null array.
        /// </summary>
        private DictionaryEx<int, AreaInfoRecInfo> mDic = null;

        /// <summary>
        /// The rows by ID, built on first use.
        /// </summary>
        public DictionaryEx<int, AreaInfoRecInfo> GetDic()
        {
            // Builds the dictionary only once. If the array is null and nothing has been built
            // yet, GetDic returns null.
            if (mDic == null && mArrays != null)
            {
                mDic = new DictionaryEx<int, AreaInfoRecInfo>();
                for (int i = 0; i < mArrays.Length; i++)
                {
                    // Null rows are skipped, and for a duplicate ID the first row is kept. With
                    // rows of IDs 5, 5 and 7, the dictionary holds the first 5 and the 7.
                    if (mArrays[i] != null && !mDic.ContainsKey(mArrays[i].ID))
                    {
                        mDic.Add(mArrays[i].ID, mArrays[i]);
                    }
                }
            }
            return mDic;
        }
    }
}
