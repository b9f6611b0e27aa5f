using Civilization.Lanuch.XML;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DSuperItemInfo : DInfoBase
    {
        public DSuperItemInfo(XMLNode table)
        {
        }
    }
}
