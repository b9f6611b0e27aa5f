using Civilization.Lanuch.XML;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DTipsStyleConfInfo : DInfoBase
    {
        public DTipsStyleConfInfo(XMLNode table)
        {
        }
    }
}
