/*
 * Reads one resource level cap row from XML. ID, ResType, ResLevel and MaxLevel are parsed to
 * integers and Remarks2 is kept as a string, all exposed through read-only properties with no
 * further logic.
 */
using static Civilization.GameLogic.API;
using Civilization.Lanuch.XML;
using UnityEngine;

namespace Civilization.GameLogic.Xml.Serializer 
{
	public class DResMaxLevelInfo : DInfoBase 
	{
        int mID;
        int mResType;
        int mResLevel;
        int mMaxLevel;
        string mRemarks2;

		/// <summary>
		/// Each field is set once from its attribute here and never reassigned, so an instance is
		/// fixed after loading.
		/// </summary>
		public DResMaxLevelInfo(XMLNode table) 
		{
            mID = API.StringHelper.IntParse(table.GetValue("@ID"));
            mResType = API.StringHelper.IntParse(table.GetValue("@ResType"));
            mResLevel = API.StringHelper.IntParse(table.GetValue("@ResLevel"));
            mMaxLevel = API.StringHelper.IntParse(table.GetValue("@MaxLevel"));
            mRemarks2 = table.GetValue("@Remarks2");
		}

        public int ID
        {
            get { return mID; }
        }

        public int ResType
        {
            get { return mResType; }
        }

        public int ResLevel
        {
            get { return mResLevel; }
        }

        public int MaxLevel
        {
            get { return mMaxLevel; }
        }

        public string Remarks2
        {
            get { return mRemarks2; }
        }
	}
}
