/*
 * One row of the ShopWaresUnlock table. Only its WorldType attribute is read, parsed as an integer
 * with 0 as the fallback value.
 */
using static Civilization.GameLogic.API;
using Civilization.Lanuch.XML;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DShopWaresUnlockInfo : DInfoBase
    {
        public DShopWaresUnlockInfo(XMLNode table)
        {
            WorldType = StringHelper.IntParse(table.GetValue("@WorldType"), 0);
        }

        public int WorldType { get; private set; }
    }
}
