/*
 * Keeps the province state rows in a serialized array and serves them as a dictionary keyed by
 * ProvinceID, built once on demand.
 */
using Civilization.Lanuch.Utils;
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class CreateRole_ProvinceStateSerializer : Serializer
    {
        public const string FileName = "CreateRole_ProvinceState";

        [SerializeField]
        private CreateRole_ProvinceStateInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

        /// <summary>
        /// Null until the first GetDic call and never rebuilt afterwards, so every later call
        /// shares one instance that reflects mArrays at that time.
        /// </summary>
        private DictionaryEx<int, CreateRole_ProvinceStateInfo> mDic = null;

        /// <summary>
        /// The rows by ProvinceID, built on first use; empty when nothing is loaded.
        /// </summary>
        public DictionaryEx<int, CreateRole_ProvinceStateInfo> GetDic()
        {
            if (mDic == null)
            {
                mDic = new DictionaryEx<int, CreateRole_ProvinceStateInfo>();
                if (mArrays != null)
                {
                    for (int i = 0; i < mArrays.Length; i++)
                    {
                        // A ProvinceID seen before is skipped, so with rows (7, 1) and (7, 2) the
                        // dictionary maps 7 to the row with State 1.
                        if (mArrays[i] != null && !mDic.ContainsKey(mArrays[i].ProvinceID))
                        {
                            mDic.Add(mArrays[i].ProvinceID, mArrays[i]);
                        }
                    }
                }
            }
            return mDic;
        }
    }
}
