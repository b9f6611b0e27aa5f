using Civilization.Lanuch.XML;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class ExChangeInfo : DInfoBase
    {
        public ExChangeInfo(XMLNode table)
        {
        }
    }
}
