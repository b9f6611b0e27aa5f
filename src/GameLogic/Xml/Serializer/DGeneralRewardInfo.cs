using Civilization.Lanuch.XML;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DGeneralRewardInfo : DInfoBase
    {
        public DGeneralRewardInfo(XMLNode table)
        {
        }
    }
}
