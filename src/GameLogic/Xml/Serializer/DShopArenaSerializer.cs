using Civilization.Lanuch.XML;
using UnityEngine;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DShopArenaSerializer : XmlSerializer
    {
        public string FileName
        {
            get
            {
                return GetXMLName("ShopArena");
            }
        }
    }
}
