using Civilization.Lanuch.XML;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class HeroWelfareInfo : DInfoBase
    {
        public HeroWelfareInfo(XMLNode table)
        {
        }
    }
}
