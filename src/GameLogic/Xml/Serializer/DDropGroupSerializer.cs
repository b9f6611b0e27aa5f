/*
 * Loads the drop group table into an array, one row per OnLogicExportXml call, and finds a row by
 * its drop group ID. The file name comes from API.Role.WorldIndex with DropGroupConf, not from
 * GetXMLName as in the other tables.
 */
using UnityEngine;
using Civilization.Lanuch.XML;
using Civilization.Lanuch.Serializer;

/// <summary>
/// 物品掉落组表
/// </summary>
namespace Civilization.GameLogic.Xml.Serializer
{
    public class DDropGroupSerializer : XmlSerializer
    {

        [SerializeField]
        private DDropGroupInfo[] mArrays;

        public string FileName
        {
            get { return API.Role.WorldIndex("DropGroupConf"); }
        }

		public override void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
		{
			if (mArrays == null)
			{ 
				mArrays = new DDropGroupInfo[iMaxRows]; 
			}
			mArrays[iRow] = new DDropGroupInfo(table);
		}

		public override void Destroy()
		{
			mArrays = null;
			base.Destroy();
		}

		/// <summary>
		/// Null slots are skipped, and the first row with that DropGroupID wins.
		/// </summary>
		public DDropGroupInfo GetByItemGroupID(System.Int32 groupID)
		{
			if (mArrays == null) { return null; }
			for (int i = 0; i < mArrays.Length; ++i)
			{
                if (mArrays[i] != null)
                {
                    if (mArrays[i].DropGroupID == groupID) { return mArrays[i]; }
                }
			}
			return null;
		}
	}
}
