using Civilization.Lanuch.XML;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DFormationInfo : DInfoBase
    {
        public DFormationInfo(XMLNode table)
        {
        }
    }
}
