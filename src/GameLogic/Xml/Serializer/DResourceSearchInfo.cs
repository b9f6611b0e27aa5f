/*
 * Reads one resource search row from XML. ID, ShowType and ResType are parsed to integers, Icon is
 * kept as text and LevelRange as an integer list. Levels offers the same values as an array.
 */
using static Civilization.GameLogic.API;
using Civilization.Lanuch.XML;
using UnityEngine;
using System.Collections.Generic;

namespace Civilization.GameLogic.Xml.Serializer 
{
	public class DResourceSearchInfo : DInfoBase 
	{
        int mID;
        int mShowType;
        int mResType;
        string mIcon;
        List<int> mLevelRange;

		public DResourceSearchInfo(XMLNode table) 
		{
            mID = API.StringHelper.IntParse(table.GetValue("@ID"));
            mShowType = API.StringHelper.IntParse(table.GetValue("@ShowType"));
            mResType = API.StringHelper.IntParse(table.GetValue("@ResType"));
            mIcon = table.GetValue("@Icon");
            mLevelRange = ParseInt32List(table.GetValue("@LevelRange"));
		}

        public int ID
        {
            get { return mID; }
        }

        public int ShowType
        {
            get { return mShowType; }
        }

        public int ResType
        {
            get { return mResType; }
        }

        public string Icon
        {
            get { return mIcon; }
        }

        public List<int> LevelRange
        {
            get { return mLevelRange; }
        }

        /// <summary>
        /// Builds a new array from LevelRange on every read, so changes to the returned array don't
        /// reach the stored list. Returns null when LevelRange is null.
        /// </summary>
        public int[] Levels
        {
            get {
                if (null != mLevelRange)
                {
                    return mLevelRange.ToArray();
                }
                return null;
            }
        }
    }
}
