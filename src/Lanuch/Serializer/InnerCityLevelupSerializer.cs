/*
 * Holds building level-up rows and indexes them in two layers, BuildType then Level, built on the
 * first call to either getter. GetInnercityLevelupInfo reads one row by type and level.
 * GetBuildMaxLevel scans one type's inner map for the largest Level. Destroy clears the outer map,
 * drops the array and resets Init.
 */
using UnityEngine;
using System.Collections.Generic;
using Civilization.Lanuch.Utils;
namespace Civilization.Lanuch.Serializer
{
    public class InnerCityLevelupSerializer : Serializer
    {
        public const string FileName = "InnerCityLevelup";

        [SerializeField]
        private InnercityLevelupInfo[] mArrays = null;


        /// <summary>
        /// The outer key is BuildType and the inner key is Level; each inner map holds the rows of
        /// one building type.
        /// </summary>
        private Dictionary<int, DictionaryEx<int, InnercityLevelupInfo>> mBuildLevelupDic;
        private bool Init;

        /// <summary>
        /// 初始化
        /// </summary>
        private void InitDic()
        {
            if (mBuildLevelupDic == null)
            {
                mBuildLevelupDic = new Dictionary<int, DictionaryEx<int, global::Civilization.Lanuch.Serializer.InnercityLevelupInfo>>();
            }
            mBuildLevelupDic.Clear();
            InnercityLevelupInfo info = null;
            for (int i = 0; i < mArrays.Length; i++)
            {
                info = mArrays[i];
                if (info != null)
                {
                    DictionaryEx<int, InnercityLevelupInfo> temp = null;
                    if (mBuildLevelupDic.ContainsKey(info.BuildType))
                    {
                        temp = mBuildLevelupDic[info.BuildType];
                        // A repeated BuildType/Level pair is overwritten, so the last such row in
                        // the array wins.
                        if (temp.ContainsKey(info.Level))
                        {
                            temp[info.Level] = info;
                        }
                        else
                        {
                            temp.Add(info.Level, info);
                        }
                    }
                    else
                    {
                        // The first row for a new BuildType creates that type's inner map with the
                        // row already in it.
                        temp = new Civilization.Lanuch.Utils.DictionaryEx<int, global::Civilization.Lanuch.Serializer.InnercityLevelupInfo>();
                        temp.Add(info.Level, info);
                        mBuildLevelupDic.Add(info.BuildType, temp);
                    }
                }
            }
            Init = true;

        }

        /// <summary>
        /// 根据mType 和 mlevel 拿取 数据
        /// </summary>
        public InnercityLevelupInfo GetInnercityLevelupInfo(int mType, int mlevel)
        {
            if (!Init)
            {
                InitDic();
            }
            if (mBuildLevelupDic.ContainsKey(mType))
            {
                DictionaryEx<int, InnercityLevelupInfo> dic = mBuildLevelupDic[mType];
                // Returns null when the type or the level is absent; e.g. type 5 with levels 1 to
                // 10 and mlevel 11 gives null.
                if (dic != null && dic.Count > 0 && dic.ContainsKey(mlevel))
                {
                    return dic[mlevel];
                }
            }

            return null;
        }


        /// <summary>
        /// 根据mType 拿取 最大等级
        /// </summary>
        public int GetBuildMaxLevel(int mType)
        {
            if (!Init)
            {
                InitDic();
            }
            if (mBuildLevelupDic.ContainsKey(mType))
            {
                DictionaryEx<int, InnercityLevelupInfo> dic = mBuildLevelupDic[mType];
                if (dic != null && dic.Count > 0)
                {
                    int mMax = 0;
                    InnercityLevelupInfo info = null;
                    // Walks the inner map by position with GetValue(i) and keeps the largest
                    // Level, so the result does not depend on insertion order; e.g. levels 3, 1, 7
                    // give 7.
                    for (int i = 0; i < dic.Count; i++)
                    {
                        info = dic.GetValue(i);
                        if (info != null && info.Level > mMax)
                        {
                            mMax = info.Level;
                        }
                    }
                    return mMax;
                }
            }
            // Types with no rows give 0.
            return 0;
        }

        public override void Destroy()
        {
            if (mBuildLevelupDic != null)
            {
                mBuildLevelupDic.Clear();
            }
            mArrays = null;
            Init = false;
            base.Destroy();
        }

    }
}
