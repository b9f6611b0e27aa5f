using Civilization.Lanuch.XML;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DGoToInfo : DInfoBase
    {
        public DGoToInfo(XMLNode table)
        {
        }
    }
}
