/*
 * One row that pairs a CapitalType with a CapitalCount, plus an ID and a Color, all read from the
 * XML attributes of the same names.
 */
using static Civilization.GameLogic.API;
using Civilization.Lanuch.XML;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DFreeTalenBookInfo : DInfoBase
    {
        public DFreeTalenBookInfo(XMLNode table)
        {
            CapitalType = StringHelper.IntParse(table.GetValue("@CapitalType"), 0);
            // Only CapitalCount is parsed as a long, so it can hold amounts beyond the int range
            // that the other fields use.
            CapitalCount = StringHelper.LongParse(table.GetValue("@CapitalCount"), 0);
            ID = StringHelper.IntParse(table.GetValue("@ID"), 0);
            Color = StringHelper.IntParse(table.GetValue("@Color"), 0);
        }

        public int CapitalType { get; private set; }
        public long CapitalCount { get; private set; }
        public int ID { get; private set; }
        public int Color { get; private set; }
    }
}
