using Civilization.Lanuch.XML;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DWorldRelationInfo : DInfoBase
    {
        public DWorldRelationInfo(XMLNode table)
        {
        }
    }
}
