/*
 * Reads one region classification row from XML into read-only fields: Type, Parent and RegionID as
 * integers and Name as a string. Parent is only stored as an integer here; no link to another row
 * object is built.
 */
using System;
using static Civilization.GameLogic.API;
using Civilization.Lanuch.XML;
using UnityEngine;

namespace Civilization.GameLogic.Xml.Serializer 
{
	public class DRegionClassInfo : DInfoBase 
	{
        int mType;
        int mParent;
        int mRegionID;
        string mName;

		public DRegionClassInfo(XMLNode table) 
		{
            mType = API.StringHelper.IntParse(table.GetValue("@Type"));
            mParent = API.StringHelper.IntParse(table.GetValue("@Parent"));
            mRegionID = API.StringHelper.IntParse(table.GetValue("@RegionID"));
            mName = table.GetValue("@Name");
		}

        public int Type
        {
            get { return mType; }
        }

        public int Parent
        {
            get { return mParent; }
        }

        public int RegionID
        {
            get { return mRegionID; }
        }

        public string Name
        {
            get { return mName; }
        }
	}
}
