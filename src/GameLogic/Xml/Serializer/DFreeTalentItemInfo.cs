using Civilization.Lanuch.XML;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DFreeTalentItemInfo : DInfoBase
    {
        public DFreeTalentItemInfo(XMLNode table)
        {
        }
    }
}
