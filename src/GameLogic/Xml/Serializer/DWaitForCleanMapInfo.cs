using Civilization.Lanuch.XML;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DWaitForCleanMapInfo : DInfoBase
    {
        public DWaitForCleanMapInfo(XMLNode table)
        {
        }
    }
}
