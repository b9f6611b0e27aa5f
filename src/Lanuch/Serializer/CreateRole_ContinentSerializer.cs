/*
 * Keeps the continent rows in a serialized array and serves them as a dictionary by ID that is
 * built once and then reused.
 */
using Civilization.Lanuch.Utils;
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class CreateRole_ContinentSerializer : Serializer
    {
        public const string FileName = "CreateRole_Continent";

        [SerializeField]
        private CreateRole_ContinentInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

        /// <summary>
        /// Stays null until the first GetDic call and is never rebuilt, so it reflects mArrays as
        /// it was at that call.
        /// </summary>
        private DictionaryEx<int, CreateRole_ContinentInfo> mDic = null;

        /// <summary>
        /// The rows by ID, built on first use; empty when nothing is loaded.
        /// </summary>
        public DictionaryEx<int, CreateRole_ContinentInfo> GetDic()
        {
            if (mDic == null)
            {
                mDic = new DictionaryEx<int, CreateRole_ContinentInfo>();
                if (mArrays != null)
                {
                    for (int i = 0; i < mArrays.Length; i++)
                    {
                        // Null slots are skipped and a repeated ID keeps its first row, so rows
                        // with IDs 3, 3 and 4 give two entries.
                        if (mArrays[i] != null && !mDic.ContainsKey(mArrays[i].ID))
                        {
                            mDic.Add(mArrays[i].ID, mArrays[i]);
                        }
                    }
                }
            }
            return mDic;
        }
    }
}
