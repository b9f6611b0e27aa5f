using Civilization.Lanuch.XML;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DSubSoldierTypeInfo : DInfoBase
    {
        public DSubSoldierTypeInfo(XMLNode table)
        {
        }
    }
}
