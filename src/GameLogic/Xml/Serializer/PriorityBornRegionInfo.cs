using Civilization.Lanuch.XML;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class PriorityBornRegionInfo : DInfoBase
    {
        public PriorityBornRegionInfo(XMLNode table)
        {
        }
    }
}
