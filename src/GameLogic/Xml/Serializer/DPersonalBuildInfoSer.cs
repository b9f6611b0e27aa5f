/*
 * Loads personal build rows, building each one from its table node and then from its "Item"
 * children in order. Lookups by city type, level and grid type scan the array. Lookup by toggle
 * type uses a dictionary that groups the rows by ToggleType. That dictionary is built on the first
 * GetByToggleType call, and the Init flag records that it exists.
 */
using Civilization.Lanuch.XML;
using Civilization.Lanuch.Utils;
using UnityEngine;
using System.Collections.Generic;


namespace Civilization.GameLogic.Xml.Serializer
{
    public class DPersonalBuildInfoSer : XmlSerializer
    {
        public const string FileName = "PersonalBuild";

        [SerializeField]
        private DictionaryEx<int, List<DPersonalBuildInfo>> mPersonalbuildInfoDic;

        private DPersonalBuildInfo[] mArrays;

        private bool Init;
        

        /// <summary>
        /// Rows are indexed by iRow inside an array of iMaxRows slots created on the first call.
        /// </summary>
        public override void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
        {
            if (mArrays == null)
            {
                mArrays = new DPersonalBuildInfo[iMaxRows];
            }
            mArrays[iRow] = new DPersonalBuildInfo(table);

            XMLNodeList XmlList = table.GetNodeList("Item");
            if (XmlList != null)
            {
                int nListNum = XmlList.Count;
                int nIndex = 0;
                foreach (XMLNode node in XmlList)
                {
                    mArrays[iRow].OnEditorExportXml(nListNum, nIndex++, node);
                }
            }

            // This runs after every Item node has been applied, so the row's item data is complete
            // when it is evaluated.
            mArrays[iRow].SetIsSameImg();
        }

        /// <summary>
        /// Clear runs first so a rebuild does not append duplicates. Null slots are skipped, and
        /// each list keeps array order. For example, rows with ToggleType 1, 2, 1 give key 1 the
        /// list [row0, row2] and key 2 the list [row1].
        /// </summary>
        private void InitDic()
        {
            if (null == mPersonalbuildInfoDic)
            {
                mPersonalbuildInfoDic = new DictionaryEx<int, List<DPersonalBuildInfo>>();
            }
            mPersonalbuildInfoDic.Clear();
            DPersonalBuildInfo sInfo = null;
            for (int i = 0; i < mArrays.Length; i++)
            {
                sInfo = mArrays[i];
                if (sInfo != null)
                {
                    if (!mPersonalbuildInfoDic.ContainsKey(sInfo.ToggleType))
                    {
                        mPersonalbuildInfoDic.Add(sInfo.ToggleType, new List<DPersonalBuildInfo>());
                    }
                    mPersonalbuildInfoDic[sInfo.ToggleType].Add(sInfo);
                }
            }
            Init = true;
        }


        public override bool DataIsEmpty()
        {
            return mArrays == null;
        }

        /// <summary>
        /// Scans every row with the given CityType and a non-null lvInfoArr. The first level entry
        /// that matches is returned, so a later row of the same city type can still supply the
        /// level. Returns null if no row has it.
        /// </summary>
        public DPersonalBuildInfo.LvInfo GetBuildLevelConfig(int type, int level)
        {
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i].CityType == type && mArrays[i].lvInfoArr != null)
                {
                    for (int j = 0; j < mArrays[i].lvInfoArr.Length; j++)
                    {
                        if (mArrays[i].lvInfoArr[j].Level == level)
                        {
                            return mArrays[i].lvInfoArr[j];
                        }
                    }
                }

            }
            return null;
        }

        public DPersonalBuildInfo GetBuildConfig(int type)
        {
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i].CityType == type)
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Returns true if any row's BuildGridType equals type. Otherwise it returns true only for
        /// resLv between 1 and 5 inclusive. For example, an unmatched type with resLv 3 gives true,
        /// while resLv 0 or 6 gives false.
        /// </summary>
        public bool ContainsResType(int type,int resLv)
        {
            if (mArrays == null)
            {
                return false;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i].BuildGridType == type)
                {
                    return true;
                }
            }
            if(resLv >= 1 && resLv<= 5)
            {
                return true;
            }
            return false;
        }

        public static bool CanBuildNormalBuild(DPersonalBuildInfo personalBuildInfo, int resType,int resLv)
        {
            // All of these must hold: resLv is at most 5, the info and its BuildGridLevel are not
            // null, BuildGridLevel contains 1, and BuildGridType is 0.
            if (resLv <= 5 && personalBuildInfo != null && personalBuildInfo.BuildGridLevel != null && personalBuildInfo.BuildGridLevel.Contains(1)
                && personalBuildInfo.BuildGridType == 0)
            {
                return true;
            }
            return false;
        }

        public DPersonalBuildInfo[] GetAllBuildConfig()
        {
            return mArrays;
        }

        /// <summary>
        /// The first call builds the grouping. The returned list is the dictionary's own instance,
        /// and an unknown toggle type gives null.
        /// </summary>
        public List<DPersonalBuildInfo> GetByToggleType(int toggleType)
        {
            if (!Init)
            {
                InitDic();
            }
            if (mPersonalbuildInfoDic.ContainsKey(toggleType))
            {
                return mPersonalbuildInfoDic[toggleType];
            }
            return null;
        }

        public override void Destroy()
        {
            mArrays = null;
        }
    }


}
