using Civilization.Lanuch.XML;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DFreeTalenBookConfigInfo : DInfoBase
    {
        public DFreeTalenBookConfigInfo(XMLNode table)
        {
        }
    }
}
