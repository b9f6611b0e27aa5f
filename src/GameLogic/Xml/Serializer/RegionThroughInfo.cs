/*
 * Reads one row that pairs a region ID with its NPCPassEra value; both are parsed as ints and set
 * only in the constructor.
 */
using static Civilization.GameLogic.API;
using Civilization.Lanuch.XML;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class RegionThroughInfo : DInfoBase
    {
        public RegionThroughInfo(XMLNode table)
        {
            RegionID = StringHelper.IntParse(table.GetValue("@RegionID"), 0);
            NPCPassEra = StringHelper.IntParse(table.GetValue("@NPCPassEra"), 0);
        }

        public int RegionID { get; private set; }
        public int NPCPassEra { get; private set; }
    }
}
