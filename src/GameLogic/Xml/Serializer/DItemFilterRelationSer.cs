/*
 * Loads the item filter relation table and derives two things from it: the ordered list of filter
 * IDs and the mapping from item type to filter. Init builds FilterTypeList once, placing the
 * distinct row filter IDs between All at the front and Other at the end. Each lookup calls Init
 * lazily.
 */
using Civilization.Lanuch.XML;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Civilization.GameLogic.Xml.Serializer
{
    //表格
    /// <summary>
    /// 物品筛选关系表
    /// </summary>
    public class DItemFilterRelationSer : XmlSerializer
    {
        /// <summary>
        /// Reserved filter codes. 0 marks rows left out of the filter list, while 100 and 101 are
        /// added around the table's own IDs by Init.
        /// </summary>
        public enum SpecialFilterType
        {
            NotShow = 0,//不显示
            All = 100,//全部
            Other = 101,//其他
        }

        [SerializeField]
        private DItemFilterRelationInfo[] mArrays;
        public string FileName { get { return GetXMLName("ItemFilterRelation"); } }

        override public void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
        {
            if (mArrays == null)
                mArrays = new DItemFilterRelationInfo[iMaxRows];

            mArrays[iRow] = new DItemFilterRelationInfo(table);
        }
        
        override public bool DataIsEmpty()
        {
            return mArrays == null;
        }

        override public void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

        public DItemFilterRelationInfo GetByFilterID(int filterid)
        {
            if (mArrays == null)
                return null;
            if (!bInit)
                Init();

            for (int i = 0; i < mArrays.Length; ++i)
            {
                if (mArrays[i].FilterID == filterid)
                    return mArrays[i];
            }
            return null;
        }

        /// <summary>
        /// Scans rows in table order, so an item type listed by two rows maps to the earlier row's
        /// FilterID. Unmatched types and an unloaded table both give Other (101).
        /// </summary>
        public int GetFilterId(int itemType)
        {
            if (null == mArrays)
                return (int)SpecialFilterType.Other;
            if (!bInit)
                Init();

            for (int i = 0; i < mArrays.Length; ++i)
            {
                if (mArrays[i].ItemTypeRelation.Contains(itemType))
                    return mArrays[i].FilterID;
            }          
            return (int)SpecialFilterType.Other;
        }

        public DItemFilterRelationInfo GetByName(string name)
        {
            if (mArrays == null)
                return null;
            if (!bInit)
                Init();

            for (int i = 0; i < mArrays.Length; ++i)
            {
                if (mArrays[i].Name == name)
                    return mArrays[i];
            }
            return null;
        }

        /// <summary>
        /// Matches either the same list instance (including both being null) or lists with equal
        /// elements in the same order. For example, [1,2] does not match [2,1].
        /// </summary>
        public DItemFilterRelationInfo GetByItemTypeRelation(List<int> itemtyperelation)
        {
            if (mArrays == null)
                return null;
            if (!bInit)
                Init();

            for (int i = 0; i < mArrays.Length; ++i)
            {
                if (mArrays[i].ItemTypeRelation == itemtyperelation || (mArrays[i].ItemTypeRelation != null && itemtyperelation != null && mArrays[i].ItemTypeRelation.SequenceEqual(itemtyperelation)))
                    return mArrays[i];
            }
            return null;
        }
        private List<int> FilterTypeList;
        private bool bInit = false;
        /// <summary>
        /// With rows whose filter IDs are 5, 0, 7, 5, builds [100, 5, 7, 101], skipping the NotShow
        /// 0 and the repeated 5. Without rows it leaves bInit false, so a later call can try again.
        /// </summary>
        private void Init()
        {
            if (mArrays != null)
            {
                if (!bInit)
                {
                    FilterTypeList = new List<int>();
                    DItemFilterRelationInfo temp = null;
                    for(int i = 0;i <mArrays.Length;i++)
                    {
                        temp = mArrays[i];
                        if (temp != null && temp.FilterID != (int)SpecialFilterType.NotShow && !FilterTypeList.Contains(temp.FilterID))
                        {
                            FilterTypeList.Add(temp.FilterID);
                        }
                    }
                    FilterTypeList.Insert(0, (int)SpecialFilterType.All);
                    FilterTypeList.Add((int)SpecialFilterType.Other);
                }
                bInit = true;
            }
        }
        /// <summary>
        /// Returns null when called before any rows are loaded, since Init then builds nothing.
        /// </summary>
        public List<int> GetFilterTypeArr()
        {
            if (!bInit)
                Init();
            return FilterTypeList;
        }
        /// <summary>
        /// Unknown IDs yield a string built by StringHelper from "FilterType" and the ID, instead
        /// of null.
        /// </summary>
        public string GetFilterName(int filterID)
        {
            DItemFilterRelationInfo info = GetByFilterID(filterID);
            if (info == null)
            {
                return API.StringHelper.StringBuilder("FilterType", filterID);
            }
            return info.Name;
        }
    }
}
