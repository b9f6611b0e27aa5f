/*
 * Loads item property rows and indexes them by string ID for lookups. Rows arrive one per
 * OnLogicExportXml call. The first query then runs Init, which fills the dictionary once and sets
 * bInit, and both GetItemConfigInfo overloads read from that dictionary.
 */
using Civilization.Lanuch.XML;
using System.Collections.Generic;
using UnityEngine;

namespace Civilization.GameLogic.Xml.Serializer
{
    //表格
    public class DItemPropInfoSer : XmlSerializer
    {
        public const string FileName = "ItemPropConfig";

        [SerializeField]
        DItemPropInfo[] mArrays;

        private Dictionary<string, DItemPropInfo> dictionary;

        public DItemPropInfoSer()
            : base()
        {

        }

        override public void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
        {            
            if (mArrays == null)
                mArrays = new DItemPropInfo[iMaxRows];

            mArrays[iRow] = new DItemPropInfo(table);
        }

        bool bInit = false;

        /// <summary>
        /// While no rows exist, builds nothing and leaves bInit false, so a query made before
        /// loading retries later. Null rows are skipped, and the first row with a given ID wins.
        /// </summary>
        void Init()
        {
            if (mArrays != null)
            {
                if( false == bInit )
                {
                    if (dictionary == null)
                        dictionary = new Dictionary<string, DItemPropInfo>();
                    dictionary.Clear();
                    DItemPropInfo iteminfo = null;
                    for (int i = 0; i < mArrays.Length; ++i)
                    {
                        iteminfo = mArrays[i];
                        if (null != iteminfo && !dictionary.ContainsKey(iteminfo.ID))
                        {
                            dictionary.Add(iteminfo.ID, iteminfo);
                        }
                    }
                }
                bInit = true;
            }
        }
        

        override public bool DataIsEmpty()
        {
            return mArrays == null;
        }

        /// <summary>
        /// Calls Init only for its side effect and then returns the raw array, whose slots stay
        /// null for any row index that was never filled.
        /// </summary>
        public DItemPropInfo[] GetItemList()
        {
            if (false == bInit)
                Init();
            return mArrays;
        }

        public DItemPropInfo GetItemConfigInfo(string strConfigID)
        {
            if (false == bInit)
                Init();
            DItemPropInfo item = null;
            if (dictionary != null && dictionary.TryGetValue(strConfigID, out item))
                return item;
            return null;
        }

        /// <summary>
        /// Returns true only for a found, non-null entry. When the dictionary exists, a miss sets
        /// itemConfig to null through TryGetValue, overwriting whatever the caller passed in.
        /// </summary>
        public bool GetItemConfigInfo(string strConfigID, ref DItemPropInfo itemConfig)
        {
            if (false == bInit)
                Init();
            if (dictionary != null && dictionary.TryGetValue(strConfigID, out itemConfig) && null != itemConfig)
                return true;
            return false;
        }

        override public void Destroy()
        {
            mArrays = null;
        }
    }
}
