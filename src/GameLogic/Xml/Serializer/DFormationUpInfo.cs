using Civilization.Lanuch.XML;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DFormationUpInfo : DInfoBase
    {
        public DFormationUpInfo(XMLNode table)
        {
        }
    }
}
