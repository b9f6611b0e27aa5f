using Civilization.Lanuch.XML;
using UnityEngine;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DShopArenaSerializer : XmlSerializer
    {
        [SerializeField]
        private DShopArenaInfo[] mArrays;

        public string FileName
        {
            get
            {
                return GetXMLName("ShopArena");
            }
        }

        public override void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
        {
            if (mArrays == null)
            {
                mArrays = new DShopArenaInfo[iMaxRows];
            }
            mArrays[iRow] = new DShopArenaInfo(table);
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
