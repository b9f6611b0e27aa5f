using Civilization.Lanuch.XML;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DTradeHouseBaseDataInfo : DInfoBase
    {
        public DTradeHouseBaseDataInfo(XMLNode table)
        {
        }
    }
}
