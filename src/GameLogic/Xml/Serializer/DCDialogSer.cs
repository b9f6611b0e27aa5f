/*
 * Loads the CDialog table into an array, one row per OnLogicExportXml call, and looks dialog rows
 * up by ID, background, panel or panel button list. The file it reads depends on the role's inner
 * city style, so the same table can come from a Chinese style folder or a European style folder.
 */
using UnityEngine;
using System.Collections.Generic;
using Civilization.Lanuch.XML;
using Civilization.Lanuch.Serializer;

namespace Civilization.GameLogic.Xml.Serializer
{ 
    public class DCDialogSer : XmlSerializer
    {
        [SerializeField]
        private DCDialogInfo[] mArrays;

        public string FileName
        {
            get
            {
                // Style 1 puts ChineseStyle/ before the name and style 0 puts EuropeStyle/; any
                // other value keeps the name from GetXMLName with no folder.
                string fileName = GetXMLName("CDialog");
                if (API.Role.InnerCityStyle == 1)
                {
                    fileName = API.StringHelper.StringBuilder("ChineseStyle/", fileName);
                }
                else if (API.Role.InnerCityStyle == 0)
                {
                    fileName = API.StringHelper.StringBuilder("EuropeStyle/", fileName);
                }
                return fileName;
            }
        }

		public override void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
		{
			// The first row allocates the array at iMaxRows slots; each later row fills its own
			// index.
			if (mArrays == null) { mArrays = new DCDialogInfo[iMaxRows]; }
			mArrays[iRow] = new DCDialogInfo(table);
		}

		public override bool DataIsEmpty() { return mArrays == null; }

		public override void Destroy()
		{
			mArrays = null;
			base.Destroy();
		}

		public DCDialogInfo GetByID(System.Int32 id)
		{
			if (mArrays == null) { return null; }
            for (int i = 0; i < mArrays.Length; ++i)
            {
                if (mArrays[i].ID == id)
                {
                    // Returns what Clone produces for the match, while the other lookups here hand
                    // back the stored row itself.
                    return mArrays[i].Clone();
                }
            }
			return null;
		}
        
		public DCDialogInfo GetByBG(System.String bg)
		{
			if (mArrays == null) { return null; }
			for (int i = 0; i < mArrays.Length; ++i)
			{
				if (mArrays[i].BG == bg) { return mArrays[i]; }
			}
			return null;
		}

		public DCDialogInfo GetByPanel(System.String panel)
		{
			if (mArrays == null) { return null; }
			for (int i = 0; i < mArrays.Length; ++i)
			{
				if (mArrays[i].OpenPanel == panel) { return mArrays[i]; }
			}
			return null;
		}

		public DCDialogInfo GetByPanelBtnID(List<SI_ItemInfo> panelbtnid)
		{
			if (mArrays == null) { return null; }
			for (int i = 0; i < mArrays.Length; ++i)
			{
				if (mArrays[i].PanelBtnID == panelbtnid) { return mArrays[i]; }
			}
			return null;
		}
	}
}
