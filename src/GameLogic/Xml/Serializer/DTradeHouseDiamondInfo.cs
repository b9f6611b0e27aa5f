using Civilization.Lanuch.XML;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DTradeHouseDiamondInfo : DInfoBase
    {
        public DTradeHouseDiamondInfo(XMLNode table)
        {
        }
    }
}
