using Civilization.Lanuch.XML;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DStratagemWarInfo : DInfoBase
    {
        public DStratagemWarInfo(XMLNode table)
        {
        }
    }
}
