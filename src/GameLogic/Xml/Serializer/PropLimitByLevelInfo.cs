using Civilization.Lanuch.XML;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class PropLimitByLevelInfo : DInfoBase
    {
        public PropLimitByLevelInfo(XMLNode table)
        {
        }
    }
}
