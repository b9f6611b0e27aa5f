/*
 * Holds the rows of the CDialogInnerBuildKV table in an array that OnLogicExportXml fills one row
 * at a time, and answers lookups by scanning that array. The array is created on the first row, at
 * the size the loader reports. Each lookup returns null until a row has arrived, and again after
 * Destroy has cleared it.
 */
using UnityEngine;
using Civilization.Lanuch.XML;

namespace Civilization.GameLogic.Xml.Serializer
{ 
    public class DCDialogInnerBuildKVSer : XmlSerializer
    {
        [SerializeField]
        private DCDialogInnerBuildKVInfo[] mArrays;

        public string FileName
        {
            get { return GetXMLName("CDialogInnerBuildKV"); }
        }

		public override void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
		{
			if (mArrays == null) { mArrays = new DCDialogInnerBuildKVInfo[iMaxRows]; }
			mArrays[iRow] = new DCDialogInnerBuildKVInfo(table);
		}

		public override bool DataIsEmpty() { return mArrays == null; }

		public override void Destroy()
		{
			mArrays = null;
			base.Destroy();
		}

		/// <summary>
		/// Both keys must match, and the first row in table order wins.
		/// </summary>
		public DCDialogInnerBuildKVInfo GetByInnerBuildType(int innerbuildtype, DCDialogInnerBuildKVInfo.EnumFunType funType)
		{
			if (mArrays == null) { return null; }
			for (int i = 0; i < mArrays.Length; ++i)
			{
				if (mArrays[i].InnerBuildType == innerbuildtype && mArrays[i].FunType == funType) { return mArrays[i]; }
			}
			return null;
		}

		public DCDialogInnerBuildKVInfo GetByID(System.Int32 id)
		{
			if (mArrays == null) { return null; }
			for (int i = 0; i < mArrays.Length; ++i)
			{
				if (mArrays[i].ID == id) { return mArrays[i]; }
			}
			return null;
		}
	}
}
