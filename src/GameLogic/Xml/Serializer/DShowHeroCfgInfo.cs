/*
 * One hero display row: a string hero ID and two integer world types, WorldType and ShowWorldType.
 * Both world types are parsed with 0 as the fallback value.
 */
using static Civilization.GameLogic.API;
using Civilization.Lanuch.XML;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DShowHeroCfgInfo : DInfoBase
    {
        public DShowHeroCfgInfo(XMLNode table)
        {
            ShowWorldType = StringHelper.IntParse(table.GetValue("@ShowWorldType"), 0);
            ID = table.GetValue("@ID");
            WorldType = StringHelper.IntParse(table.GetValue("@WorldType"), 0);
        }

        public int ShowWorldType { get; private set; }
        public string ID { get; private set; }
        public int WorldType { get; private set; }
    }
}
