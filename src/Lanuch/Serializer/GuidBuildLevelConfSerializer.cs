/*
 * Indexes guide building-level rows two ways on first use: by a combined key from
 * LaunchUtils.GenerateKey(CityType, Level), and by CityType to the highest Level seen. Both public
 * getters call Init while bInit is false, and Init fills both maps in one pass over mArrays.
 * Destroy drops only the array and leaves the maps and bInit as they are, so lookups after Destroy
 * still answer from the maps already built.
 */
using UnityEngine;
using System.Collections.Generic;
using Civilization.Lanuch.Utils;
using Civilization.Launch.Helpers;

namespace Civilization.Lanuch.Serializer
{
    /// <summary>
    /// 向導建築建造配置的序列化实体类
    /// </summary>
    public class GuidBuildLevelConfSerializer : Serializer
    {
        public const string FileName = "GuidBuildLevelConf";

        [SerializeField]
        private GuidBuildLevelConfInfo[] mArrays = null;

        private Dictionary<int, GuidBuildLevelConfInfo> dictionary;//key == LaunchUtils.GenerateKey(CityType, Level)  value== Config

        private Dictionary<int, int> MaxLevel;// key city.type value ==  max.level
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
                    dictionary = new Dictionary<int, GuidBuildLevelConfInfo>();
                }
                if (MaxLevel == null)
                {
                    MaxLevel = new Dictionary<int, int>();
                }
                MaxLevel.Clear();
                dictionary.Clear();
                if (mArrays != null && mArrays.Length > 0)
                {
                    GuidBuildLevelConfInfo info = null;
                    int key = 0;
                    for (int i = 0; i < mArrays.Length; i++)
                    {
                        info = mArrays[i];
                        if (info != null)
                        {
                            // GetGuidBuildLevelConfInfo rebuilds this key with the same call, so
                            // both places must pass CityType and Level in the same order.
                            key = LaunchUtils.GenerateKey(info.CityType, info.Level);
                            if (!dictionary.ContainsKey(key))
                            {
                                dictionary.Add(key, info);
                            }
                            else
                            {
                                // A repeated CityType/Level pair keeps the first row; the later
                                // one is only logged.
                                LogHelper.LogWarning("GuidBuildLevelConf Config Error, has contains key,", key, "CityType=", info.CityType, "Level", info.Level);
                            }
                            // Max tracking runs for every non-null row, duplicates included; e.g.
                            // rows for CityType 2 at levels 1, 3, 2 leave MaxLevel[2] = 3.
                            if (!MaxLevel.ContainsKey(info.CityType))
                            {
                                MaxLevel.Add(info.CityType, info.Level);
                            }
                            else
                            {
                                if (info.Level > MaxLevel[info.CityType])
                                {
                                    MaxLevel[info.CityType] = info.Level;
                                }
                            }

                        } 
                    }
                }
                bInit = true;
            }
        }
 
        /// <summary>
        /// 获取当前CityType 的向导等级的最高等级-传入 GuidCityFunc
        /// </summary>
        public int GetMaxLevel(int CityType)
        {
            if (!bInit)
            {
                Init();
            }
            // A CityType with no rows yields 0, since TryGetValue leaves nLvl at its default.
            int nLvl = 0;
            MaxLevel.TryGetValue(CityType, out nLvl);
            return nLvl;
        }
        /// <summary>
        /// 传入 GuidCityFunc
        /// </summary>
        public GuidBuildLevelConfInfo GetGuidBuildLevelConfInfo(int CityType, int Level)
        {
            if (!bInit)
            {
                Init();
            }
            int key = LaunchUtils.GenerateKey(CityType, Level);
            GuidBuildLevelConfInfo info = null;
            if (dictionary.TryGetValue(key, out info))
            {
                return info;
            }
            // Null when the CityType/Level pair has no row.
            return null; 
        }

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }
    }
}
