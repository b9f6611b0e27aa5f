/*
 * Holds one region's ancient-country settings built from XML row attributes: the constructor hands
 * the row to Load, which can be called again with further rows. Each call overwrites RegionID but
 * only appends AncientID, Type and NewLand values not already present, so repeated loads collect
 * the distinct values. The three lists are deduplicated independently, so equal positions in them
 * need not come from the same row.
 */
using Civilization.Lanuch.XML;
using System;
using System.Collections.Generic;
using UnityEngine;
using static Civilization.GameLogic.API;

namespace Civilization.GameLogic.Xml.Serializer
{
    /// <summary>
    /// 上古国信息
    /// </summary>
    [Serializable]
    public class AncientCountryInfo
    {
        [SerializeField]
        private int mRegionID;

        [SerializeField]
        private List<int> mAncientID;

        [SerializeField]
        private List<int> mType;

        [SerializeField]
        private List<int> mNewLand;

        public AncientCountryInfo(XMLNode table)
        {
            Load(table);
        }

        public int RegionID { get { return mRegionID; } }
        public List<int> AncientID { get { return mAncientID; } }
        public List<int> Type { get { return mType; } }
        public List<int> NewLand { get { return mNewLand; } }

        /// <summary>
        /// RegionID keeps the value from the most recent row loaded.
        /// </summary>
        public void Load(XMLNode table)
        {
            mRegionID = API.StringHelper.IntParse(table.GetValue("@RegionID"));
            int ancientID = API.StringHelper.IntParse(table.GetValue("@AncientID"));
            int type = API.StringHelper.IntParse(table.GetValue("@Type"));
            int newLand = API.StringHelper.IntParse(table.GetValue("@NewLand"));
            
            // The lists are created on first use, so earlier entries survive later Load calls.
            if (mAncientID == null)
            {
                mAncientID = new List<int>();
            }
            
            // For example, rows with AncientID 3, 7, 3 leave the list as [3, 7].
            if (!mAncientID.Contains(ancientID))
            {
                mAncientID.Add(ancientID);
            }
            
            if (mType == null)
            {
                mType = new List<int>();
            }
            
            if (!mType.Contains(type))
            {
                mType.Add(type);
            }
            
            if (mNewLand == null)
            {
                mNewLand = new List<int>();
            }
            
            if (!mNewLand.Contains(newLand))
            {
                mNewLand.Add(newLand);
            }
        }
    }
}
