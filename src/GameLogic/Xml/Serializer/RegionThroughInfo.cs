using Civilization.Lanuch.XML;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class RegionThroughInfo : DInfoBase
    {
        public RegionThroughInfo(XMLNode table)
        {
        }
    }
}
