/*
 * Reads one server kind row from XML. ID, Name and Tag are kept as raw strings and Channel is
 * parsed to an integer, all exposed read-only with no further logic.
 */
using static Civilization.GameLogic.API;
using Civilization.Lanuch.XML;
using UnityEngine;

namespace Civilization.GameLogic.Xml.Serializer 
{
	public class DServerKindInfo : DInfoBase 
	{
        string mID;
        string mName;
        string mTag;
        int mChannel;

		public DServerKindInfo(XMLNode table) 
		{
            mID = table.GetValue("@ID");
            mName = table.GetValue("@Name");
            mTag = table.GetValue("@Tag");
            mChannel = API.StringHelper.IntParse(table.GetValue("@Channel"));
		}

        public string ID
        {
            get { return mID; }
        }

        public string Name
        {
            get { return mName; }
        }

        public string Tag
        {
            get { return mTag; }
        }

        public int Channel
        {
            get { return mChannel; }
        }
	}
}
