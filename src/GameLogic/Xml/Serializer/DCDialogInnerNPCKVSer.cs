/*
 * Keeps the CDialogInnerNPCKV rows in an array that OnLogicExportXml sizes on its first call and
 * fills by row index, and looks rows up by NPC type, ID or title. Each lookup scans in table order
 * and returns the first match, or null before loading or after Destroy.
 */
using UnityEngine;
using Civilization.Lanuch.XML;

namespace Civilization.GameLogic.Xml.Serializer
{ 
    public class DCDialogInnerNPCKVSer : XmlSerializer
    {
        [SerializeField]
        private DCDialogInnerNPCKVInfo[] mArrays;

        public string FileName
        {
            get { return GetXMLName("CDialogInnerNPCKV"); }
        }

		public override void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
		{
			if (mArrays == null) { mArrays = new DCDialogInnerNPCKVInfo[iMaxRows]; }
			mArrays[iRow] = new DCDialogInnerNPCKVInfo(table);
		}

		public override bool DataIsEmpty() { return mArrays == null; }

		public override void Destroy()
		{
			mArrays = null;
			base.Destroy();
		}

		public DCDialogInnerNPCKVInfo GetByInnerNPCType(int innernpctype)
		{
			if (mArrays == null) { return null; }
			for (int i = 0; i < mArrays.Length; ++i)
			{
				if (mArrays[i].InnerNPCType == innernpctype) { return mArrays[i]; }
			}
			return null;
		}

		public DCDialogInnerNPCKVInfo GetByID(System.Int32 id)
		{
			if (mArrays == null) { return null; }
			for (int i = 0; i < mArrays.Length; ++i)
			{
				if (mArrays[i].ID == id) { return mArrays[i]; }
			}
			return null;
		}

		/// <summary>
		/// Titles are compared with string equality, so case and spacing must match exactly.
		/// </summary>
		public DCDialogInnerNPCKVInfo GetByTitle(System.String title)
		{
			if (mArrays == null) { return null; }
			for (int i = 0; i < mArrays.Length; ++i)
			{
				if (mArrays[i].Title == title) { return mArrays[i]; }
			}
			return null;
		}
	}
}
