/*
 * Reads one exchange row from an XML node: the award it needs, the award it gives and its ID, all
 * set once.
 */
using static Civilization.GameLogic.API;
using Civilization.Lanuch.XML;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class ExChangeInfo : DInfoBase
    {
        public ExChangeInfo(XMLNode table)
        {
            // Both award IDs are kept as strings, and only ID is parsed as an int.
            NeedAwardId = table.GetValue("@NeedAwardId");
            ExChangeAId = table.GetValue("@ExChangeAId");
            ID = StringHelper.IntParse(table.GetValue("@ID"), 0);
        }

        public string NeedAwardId { get; private set; }
        public string ExChangeAId { get; private set; }
        public int ID { get; private set; }
    }
}
