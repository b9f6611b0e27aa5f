using Civilization.Lanuch.XML;
using UnityEngine;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DShowHeroCfgSer : XmlSerializer
    {
        [SerializeField]
        private DShowHeroCfgInfo[] mArrays;

        public string FileName
        {
            get
            {
                return GetXMLName("ShowHeroCfg");
            }
        }

        public override void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
        {
            if (mArrays == null)
            {
                mArrays = new DShowHeroCfgInfo[iMaxRows];
            }
            mArrays[iRow] = new DShowHeroCfgInfo(table);
        }

        public override bool DataIsEmpty()
        {
            return mArrays == null;
        }

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

    }
}
