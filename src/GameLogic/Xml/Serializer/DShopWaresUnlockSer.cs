using Civilization.Lanuch.XML;
using UnityEngine;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DShopWaresUnlockSer : XmlSerializer
    {
        [SerializeField]
        private DShopWaresUnlockInfo[] mArrays;

        public string FileName
        {
            get
            {
                return GetXMLName("ShopWaresUnlock");
            }
        }

        public override void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
        {
            if (mArrays == null)
            {
                mArrays = new DShopWaresUnlockInfo[iMaxRows];
            }
            mArrays[iRow] = new DShopWaresUnlockInfo(table);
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
