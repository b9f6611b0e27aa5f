/*
 * Reads one tips style row from an XML node: a description text, the city type it applies to, and
 * three switches that decide which parts of a tip are shown. Everything is set once in the
 * constructor.
 */
using static Civilization.GameLogic.API;
using Civilization.Lanuch.XML;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DTipsStyleConfInfo : DInfoBase
    {
        public DTipsStyleConfInfo(XMLNode table)
        {
            Des = table.GetValue("@Des");
            CityType = StringHelper.IntParse(table.GetValue("@CityType"), 0);
            // ShowDesc, ShowDefend and ShowTileBuff are read as ints, not as bools.
            ShowDesc = StringHelper.IntParse(table.GetValue("@ShowDesc"), 0);
            ShowDefend = StringHelper.IntParse(table.GetValue("@ShowDefend"), 0);
            ShowTileBuff = StringHelper.IntParse(table.GetValue("@ShowTileBuff"), 0);
        }

        public string Des { get; private set; }
        public int CityType { get; private set; }
        public int ShowDesc { get; private set; }
        public int ShowDefend { get; private set; }
        public int ShowTileBuff { get; private set; }
    }
}
