/*
 * Reads one role head row from XML. ID, AreaNameType and ChinaAreaNameType are parsed to integers
 * and RoleConfig stays a string. ChinaAreaNameType uses an auto-property with a private setter
 * while the others use backing fields, and all of them are read-only to callers.
 */
using static Civilization.GameLogic.API;
using Civilization.Lanuch.XML;
using UnityEngine;

namespace Civilization.GameLogic.Xml.Serializer 
{
	public class DRoleHeadRoleInfo : DInfoBase 
	{
        int mID;
        int mAreaNameType;
        string mRoleConfig;

		public DRoleHeadRoleInfo(XMLNode table) 
		{
            mID = API.StringHelper.IntParse(table.GetValue("@ID"));
            mRoleConfig = table.GetValue("@RoleConfig");
            mAreaNameType = API.StringHelper.IntParse(table.GetValue("@AreaNameType"));
            ChinaAreaNameType = API.StringHelper.IntParse(table.GetValue("@ChinaAreaNameType"));
		}

        public int ID
        {
            get { return mID; }
        }

        public int AreaNameType
        {
            get { return mAreaNameType; }
        }

        public string RoleConfig
        {
            get { return mRoleConfig; }
        }

        public int ChinaAreaNameType
        {
            get;
            private set;
        }
	}
}
