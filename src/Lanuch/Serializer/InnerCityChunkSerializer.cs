/*
 * Holds city chunk rows and serves them by ChunkID, either as the whole DictionaryEx from GetDic
 * or as one row from GetInnerCityChunkInfo. Both build the map through InitDic on the first call.
 * Destroy clears the map, drops the array and resets Init.
 */
using UnityEngine;
using Civilization.Lanuch.Utils;
namespace Civilization.Lanuch.Serializer
{
    public class InnerCityChunkSerializer : Serializer
    {
        public const string FileName = "InnerCityChunk";

        [SerializeField]
        private InnerCityChunkInfo[] mArrays = null;

        private DictionaryEx<int, InnerCityChunkInfo> mInnerCityChunkDic;
        private bool Init;


        /// <summary>
        /// 初始化
        /// </summary>
        private void InitDic()
        {
            if (mInnerCityChunkDic == null)
            {
                mInnerCityChunkDic = new DictionaryEx<int, InnerCityChunkInfo>();
            }
            mInnerCityChunkDic.Clear();
            InnerCityChunkInfo info = null;
            for (int i = 0; i < mArrays.Length; i++)
            {
                info = mArrays[i];
                if (info != null)
                {
                    // Null rows are skipped; each ChunkID is added with no duplicate check.
                    mInnerCityChunkDic.Add(info.ChunkID, info);
                }
            }
            Init = true;
        }

        public DictionaryEx<int, InnerCityChunkInfo> GetDic()
        {
            if (!Init)
            {
                InitDic();
            }
            // The returned map is the cached instance, so changes made by the caller affect later
            // lookups, and Destroy clears it.
            return mInnerCityChunkDic;
        }
        /// <summary>
        /// 根据ChunkID 得到城内分块信息
        /// </summary>
        public InnerCityChunkInfo GetInnerCityChunkInfo(int mChunkID)
        {
            if (!Init)
            {
                InitDic();
            }
            InnerCityChunkInfo info = null;
            if (mInnerCityChunkDic.TryGetValue(mChunkID, out info))
            {
                return info;
            }
            // Unknown ChunkIDs return null.
            return null;

        }

        public override void Destroy()
        {
            if (mInnerCityChunkDic != null)
            {
                mInnerCityChunkDic.Clear();
            }
            mArrays = null;
            Init = false;
            base.Destroy();
        }
    }
}
