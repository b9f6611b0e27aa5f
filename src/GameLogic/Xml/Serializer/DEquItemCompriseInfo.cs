using Civilization.Lanuch.XML;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DEquItemCompriseInfo : DInfoBase
    {
        public DEquItemCompriseInfo(XMLNode table)
        {
        }
    }
}
