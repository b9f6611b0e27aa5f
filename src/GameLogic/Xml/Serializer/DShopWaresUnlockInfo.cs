using Civilization.Lanuch.XML;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DShopWaresUnlockInfo : DInfoBase
    {
        public DShopWaresUnlockInfo(XMLNode table)
        {
        }
    }
}
