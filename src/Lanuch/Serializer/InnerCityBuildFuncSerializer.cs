/*
 * Holds building function rows and looks them up by FuncID through a DictionaryEx built on the
 * first GetFuncInfo call. Destroy clears the map, drops the array and resets Init.
 */
using Civilization.Lanuch.Utils;
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class InnerCityBuildFuncSerializer : Serializer
    {
        public const string FileName = "InnerCityBuildFunc";

        [SerializeField]
        private InnerCityBuildFuncInfo[] mArrays = null;

        private DictionaryEx<int, InnerCityBuildFuncInfo> mFunctionDic;

        private bool Init;

        /// <summary>
        /// 初始化
        /// </summary>
        private void InitDic()
        {
            if (mFunctionDic == null)
            {
                mFunctionDic = new DictionaryEx<int, InnerCityBuildFuncInfo>();
            }
            mFunctionDic.Clear();
            InnerCityBuildFuncInfo info = null;
            for (int i = 0; i < mArrays.Length; i++)
            {
                info = mArrays[i];
                if (info != null)
                {
                    // Null rows are skipped; every FuncID is added without a duplicate check.
                    mFunctionDic.Add(info.FuncID, info);
                }
            }
            // Set only after the whole array has been added, so if the loop does not finish, the
            // next lookup runs InitDic again.
            Init = true;

        }
        /// <summary>
        /// 根据FuncID 获取 数据
        /// </summary>
        public InnerCityBuildFuncInfo GetFuncInfo(int mFuncID)
        {
            if (!Init)
            {
                InitDic();
            }
            InnerCityBuildFuncInfo info = null;
            if (mFunctionDic.TryGetValue(mFuncID, out info))
            {
                return info;
            }
            // Unknown FuncIDs return null.
            return null; 

        }

        public override void Destroy()
        {
            if (mFunctionDic != null)
            {
                mFunctionDic.Clear();
            }
            mArrays = null;
            Init = false;
                base.Destroy();
        }
    }
}
