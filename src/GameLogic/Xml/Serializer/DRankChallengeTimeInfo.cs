/*
 * Reads a time window row from XML. ID is parsed to an integer, while StartTime and EndTime stay
 * as raw attribute strings, since no date or time parsing happens in this class.
 */
using static Civilization.GameLogic.API;
using Civilization.Lanuch.XML;
using UnityEngine;

namespace Civilization.GameLogic.Xml.Serializer 
{
	public class DRankChallengeTimeInfo : DInfoBase 
	{
        int mID;
        string mStartTime;
        string mEndTime;

		public DRankChallengeTimeInfo(XMLNode table) 
		{
            mID = API.StringHelper.IntParse(table.GetValue("@ID"));
            mStartTime = table.GetValue("@StartTime");
            mEndTime = table.GetValue("@EndTime");
		}

        public int ID
        {
            get { return mID; }
        }

        public string StartTime
        {
            get { return mStartTime; }
        }

        public string EndTime
        {
            get { return mEndTime; }
        }
	}
}
