/*
 * Holds the BuildSpeedUp rows as a serialized array and answers queries by linear scans over it.
 * GetDic collects every row of one type keyed by ID, while GetBuildSpeedUpInfo finds one row by
 * type and ConfigID. Neither method caches anything, so each call walks the whole array.
 */
using Civilization.Lanuch.Utils;
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class BuildSpeedUpSerializer : Serializer
    {
        public const string FileName = "BuildSpeedUp";

        [SerializeField]
        private BuildSpeedUpInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }


        /// <summary>
        /// The speed-up options of one type, by ID.
        /// </summary>
        public DictionaryEx<int, BuildSpeedUpInfo> GetDic(int type)
        {
            // A new dictionary is made on every call, so each caller gets its own.
            DictionaryEx<int, BuildSpeedUpInfo> dic = new DictionaryEx<int, BuildSpeedUpInfo>();
            if (mArrays == null)
            {
                return dic;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                // Null slots are skipped, and a repeated ID within the type keeps its first row:
                // rows (Type 1, ID 5) and (Type 1, ID 5) give one entry.
                if (mArrays[i] != null && mArrays[i].Type == type && !dic.ContainsKey(mArrays[i].ID))
                {
                    dic.Add(mArrays[i].ID, mArrays[i]);
                }
            }
            return dic;
        }

        public BuildSpeedUpInfo GetBuildSpeedUpInfo(int type, string configID)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i] != null && mArrays[i].Type == type && mArrays[i].ConfigID == configID)
                {
                    return mArrays[i];
                }
            }
            return null;
        }
    }
}
