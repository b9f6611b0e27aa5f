/*
 * Holds display rows for city buildings and NPCs. It groups them first by display Type, then by a
 * per-row key, in a two-level dictionary built on the first lookup. Building rows are keyed by
 * LaunchUtils.GenerateKey(BuildType, FuncID) and NPC rows by NpcID, and each
 * GetInnerCityStateDisplayInfo overload reads its own group. Destroy drops the array, clears the
 * map and resets bInit.
 */
using UnityEngine; 
using System.Collections.Generic;
using Civilization.Lanuch.Utils; 

namespace Civilization.Lanuch.Serializer
{
    
    /// <summary>
    /// 城内建筑状态信息显示 序列化实体类
    /// </summary>
    public class InnerCityStateDisplaySerializer : Serializer
    {
        public const string FileName = "InnerCityStateDisplay";
        /// <summary>
        /// Type value of building rows; the building overload reads only this group.
        /// </summary>
        const int BuildType=0;

        /// <summary>
        /// Type value of NPC rows; only rows with this Type are keyed by NpcID.
        /// </summary>
        const int NpcType = 1;

        [SerializeField]
        private InnerCityStateDisplayInfo[] mArrays = null;

        // 第一层 key是 显示类型 (BuildType / NpcType)
        // 第二层 key是 建筑: LaunchUtils.GenerateKey(BuildType, FuncID); npc: NpcID
        private Dictionary<int, Dictionary<int, InnerCityStateDisplayInfo>> dictionary;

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
                    dictionary = new Dictionary<int, Dictionary<int, InnerCityStateDisplayInfo>>();
                }
                dictionary.Clear();
                if (mArrays != null && mArrays.Length > 0)
                {
                    InnerCityStateDisplayInfo info = null;
                    for (int i = 0; i < mArrays.Length; i++)
                    {
                        info = mArrays[i];
                        if (info != null)
                        {
                            int type = info.Type;
                            // Every Type other than NpcType gets the building key, so rows of a
                            // third Type land in their own group, which neither getter reads.
                            int key = type== NpcType ? info.NpcID : LaunchUtils.GenerateKey(info.BuildType, info.FuncID);

                            if (!dictionary.ContainsKey(type))
                            {
                                Dictionary<int, InnerCityStateDisplayInfo> mtemp = new Dictionary<int, InnerCityStateDisplayInfo>();
                                mtemp.Add(key, info);
                                dictionary.Add(type, mtemp);
                            }
                            else
                            {
                                Dictionary<int, InnerCityStateDisplayInfo> mtemp = dictionary[type];
                                // A repeated key within a group keeps its first row.
                                if(mtemp!=null && !mtemp.ContainsKey(key))
                                { 
                                    mtemp.Add(key, info);    
                                }
                            } 
                        }
                    }
                }
                bInit = true;
            }
        }
        /// <summary>
        /// 根据BuildType 和  FuncID 获取 InnerCityStateDisplayInfo
        /// </summary>
        public InnerCityStateDisplayInfo GetInnerCityStateDisplayInfo(int mBuildType, int FuncID)
        {
            if (!bInit)
            {
                Init();
            }
            
            Dictionary<int, InnerCityStateDisplayInfo> dic = null;
            InnerCityStateDisplayInfo info = null;
            if (dictionary.TryGetValue(BuildType, out dic))
            {
                if (dic != null && dic.Count > 0)
                {
                    int key = LaunchUtils.GenerateKey(mBuildType, FuncID);
                    // The key is rebuilt with the same GenerateKey call and argument order used in
                    // Init; a missing pair leaves info null.
                    dic.TryGetValue(key, out info);
                }
            }
            return info;
        }
        
        /// <summary>
        /// 根据传入NpcItemID 获取模型
        /// </summary>
        public InnerCityStateDisplayInfo GetInnerCityStateDisplayInfo(int NpcID)
        {
            if (!bInit)
            {
                Init();
            }

            Dictionary<int, InnerCityStateDisplayInfo> dic = null;
            InnerCityStateDisplayInfo info = null;
            if (dictionary.TryGetValue(NpcType, out dic))
            {
                if (dic != null && dic.Count > 0)
                {
                    // NpcID is used as the key directly; unknown IDs leave info null.
                    dic.TryGetValue(NpcID, out info);
                }
            }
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
