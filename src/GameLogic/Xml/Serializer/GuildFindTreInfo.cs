using Civilization.Lanuch.XML;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class GuildFindTreInfo : DInfoBase
    {
        public GuildFindTreInfo(XMLNode table)
        {
        }
    }
}
