using Civilization.Lanuch.XML;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DSoldierEvoInfo : DInfoBase
    {
        public DSoldierEvoInfo(XMLNode table)
        {
        }
    }
}
