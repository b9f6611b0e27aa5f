/*
 * Reads one building type and its grid list from an XML node.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using static Civilization.GameLogic.API;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class Dpb2gridInfo : DInfoBase
    {
        private int mBuildingType;
        public int BuildingType
        {
            get { return mBuildingType; }
        }

        private List<int> mGridInfo;
        public List<int> GridInfo
        {
            get { return mGridInfo; }
        }

        public Dpb2gridInfo(Lanuch.XML.XMLNode table)
            : base()
        {
            mBuildingType = API.StringHelper.IntParse(table.GetValue("@BuildingType"), 0);
            // The comma-separated "@GridInfo" text is turned into a list of integers by
            // ParseInt32List.
            mGridInfo = ParseInt32List(table.GetValue("@GridInfo"),',');
           

        }
    }
}
