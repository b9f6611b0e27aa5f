/*
 * Holds army line rows and answers lookups by line ID through a dictionary built on the first
 * GetUnlockAreaLineInfo call. Init runs only while bInit is false. Destroy drops the array, clears
 * the map and resets the flag, so the next lookup rebuilds an empty map and returns null.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Civilization.Lanuch.Serializer
{
    /// <summary>
    /// 地图区域列表的序列化实体类
    /// </summary>
    public  class InnerArmyLineSerializer : Serializer
    {
        public const string FileName = "InnerArmyLine";

        [SerializeField]
        private InnerArmyLineInfo[] mArrays = null;
         
        private Dictionary<int, InnerArmyLineInfo> dictionary;

        private bool bInit;

        /// <summary>
        /// 初始化
        /// </summary>
        void Init()
        {
            if (!bInit)
            {
                if (dictionary == null)
                {
                    dictionary = new Dictionary<int, InnerArmyLineInfo>();
                }
                dictionary.Clear();
                if (mArrays != null && mArrays.Length > 0)
                {
                    InnerArmyLineInfo info = null;
                    for (int i = 0; i < mArrays.Length; i++)
                    {
                        info = mArrays[i];
                        if (info != null)
                        {
                            // Null rows are skipped, but Dictionary.Add throws ArgumentException
                            // when two rows share an ID, so IDs must be unique in the data. If it
                            // throws, bInit stays false and the next lookup tries again.
                            dictionary.Add(info.ID, info);
                        }

                    }
                }
                bInit = true;
            }
        }
        /// <summary>
        /// 根据LineID获取具体信息
        /// </summary>
        public InnerArmyLineInfo GetUnlockAreaLineInfo(int LineID)
        {
            if (!bInit)
            {
                Init();
            }
            InnerArmyLineInfo info = null;
            if (dictionary.TryGetValue(LineID, out info))
            {
                return info;
            }
            // Unknown line IDs return null.
            return null; 
        }

        public override void Destroy()
        {
            mArrays = null;
            if (dictionary != null)
            {
                dictionary.Clear();
            }
            bInit = false;
            base.Destroy();
        }
    }
}
