using Civilization.Lanuch.XML;
using UnityEngine;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DShopWaresUnlockSer : XmlSerializer
    {
        public string FileName
        {
            get
            {
                return GetXMLName("ShopWaresUnlock");
            }
        }
    }
}
