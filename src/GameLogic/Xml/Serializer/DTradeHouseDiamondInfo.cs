/*
 * Reads one trade house diamond row, a cost and a uid, from lower-case XML attributes, parsing
 * both as ints.
 */
using static Civilization.GameLogic.API;
using Civilization.Lanuch.XML;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DTradeHouseDiamondInfo : DInfoBase
    {
        public DTradeHouseDiamondInfo(XMLNode table)
        {
            // The attribute names are lower case, "@cost" and "@uid", unlike the other tables.
            cost = StringHelper.IntParse(table.GetValue("@cost"), 0);
            uid = StringHelper.IntParse(table.GetValue("@uid"), 0);
        }

        public int cost { get; private set; }
        public int uid { get; private set; }
    }
}
