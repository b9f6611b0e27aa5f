/*
 * Holds hero property pack rows and answers lookups by ID through a dictionary built once, on the
 * first lookup. Both public getters go through GetPackInfo, which calls Init while bInit is false.
 * Destroy drops the array, clears the map and resets bInit, so a later lookup rebuilds an empty
 * map and returns null.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Civilization.Lanuch.Serializer
{
    /// <summary>
    /// 将领属性集合的序列化实体类
    /// </summary>
    public class HeroPropPackSerializer : Serializer
    {
        public const string FileName = "HeroPropPack";

        [SerializeField]
        private HeroPropPackInfo[] mArrays = null;

        private Dictionary<int, HeroPropPackInfo> dictionary;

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
                    dictionary = new Dictionary<int, HeroPropPackInfo>();
                }
                dictionary.Clear();
                if (mArrays != null && mArrays.Length > 0)
                {
                    HeroPropPackInfo info = null;
                    for (int i = 0; i < mArrays.Length; i++)
                    {
                        info = mArrays[i];
                        // Null rows are skipped, and a repeated ID keeps its first row.
                        if (info != null && !dictionary.ContainsKey(info.ID))
                        {
                            dictionary.Add(info.ID, info);
                        }

                        
                    }
                }
                bInit = true;
            }
        }
        /// <summary>
        /// 根据ID 获取 属性配置
        /// </summary>
        public HeroPropPackInfo GetProppackInfoById(int id)
        {
            return GetPackInfo(id);
        }


        /// <summary>
        /// 根据ID 获取 属性配置
        /// </summary>
        public HeroPropPackInfo GetPackInfo(int id)
        {
            if (!bInit)
            {
                Init();
            }
            HeroPropPackInfo info = null;
            // TryGetValue leaves info null when the ID is missing, so an unknown ID returns null.
            dictionary.TryGetValue(id, out info);
            return info;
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
