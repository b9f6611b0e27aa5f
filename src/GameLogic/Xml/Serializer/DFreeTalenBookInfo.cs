using Civilization.Lanuch.XML;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DFreeTalenBookInfo : DInfoBase
    {
        public DFreeTalenBookInfo(XMLNode table)
        {
        }
    }
}
