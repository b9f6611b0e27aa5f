/*
 * Loads the region through table and serves rows by RegionID from a dictionary built on first use.
 * OnLogicExportXml fills mArrays. The first call to either getter runs InitDic, which copies
 * non-null rows into the dictionary and sets bInit so later calls skip the rebuild. Rows loaded
 * after that first lookup never reach the dictionary.
 */
using UnityEngine;
using System.Xml;
using System.Xml.Serialization;
using Civilization.Lanuch.Utils;
using Civilization.Lanuch.XML;
using static Civilization.GameLogic.API;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class RegionThroughSerializer : XmlSerializer
    {
        [SerializeField]
        private RegionThroughInfo[] mArrays;
        private DictionaryEx<int, RegionThroughInfo> dictionary;
        private bool bInit = false;
        public RegionThroughSerializer()
        {

        }

        public string FileName
        {
            get
            {
                return "RegionThrough";
            }
        }

        public override void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
        {
            if (null == mArrays)
            {
                mArrays = new RegionThroughInfo[iMaxRows];
            }

            mArrays[iRow] = new RegionThroughInfo(table);
        }

        private void InitDic()
        {
            if (bInit == false)
            {
                if (null == dictionary)
                {
                    dictionary = new DictionaryEx<int, RegionThroughInfo>();
                }
                dictionary.Clear();
                if (null != mArrays && mArrays.Length > 0)
                {
                    RegionThroughInfo info = null;
                    for (int i = 0; i < mArrays.Length; i++)
                    {
                        info = mArrays[i];
                        // The first row with a given RegionID is kept, and later duplicates are
                        // skipped instead of throwing.
                        if (null != info && !dictionary.ContainsKey(info.RegionID))
                        {
                            dictionary.Add(info.RegionID, info);
                        }
                    }
                }
                bInit = true;
            }
        }

        public RegionThroughInfo GetRegionThroughInfo(int id)
        {
            // Because the dictionary is built here and not during loading, every row must be
            // loaded before the first lookup.
            if (bInit == false)
            {
                InitDic();
            }
            RegionThroughInfo Regioninfo = null;
            // An unknown id leaves Regioninfo null, and that null is returned.
            dictionary.TryGetValue(id, out Regioninfo);
            if (null != Regioninfo)
            {
                return Regioninfo;
            }
            return null;
        }

        /// <summary>
        /// Returns the live dictionary rather than a copy, so a caller's changes show up in later
        /// lookups.
        /// </summary>
        public DictionaryEx<int, RegionThroughInfo> GetRegionThroughInfoDic()
        {
            if (bInit == false)
            {
                InitDic();
            }
            return dictionary;
        }

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }
    }
}
