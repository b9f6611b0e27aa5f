/*
 * Reads one row of the wait-for-clean-map table from an XML node: the next activity ID, a
 * background image, a description and a black type. All values are set once in the constructor.
 */
using static Civilization.GameLogic.API;
using Civilization.Lanuch.XML;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DWaitForCleanMapInfo : DInfoBase
    {
        public DWaitForCleanMapInfo(XMLNode table)
        {
            // NextActivityID and BlackType are parsed as ints, and the two text columns are kept
            // as read.
            NextActivityID = StringHelper.IntParse(table.GetValue("@NextActivityID"), 0);
            BgImg = table.GetValue("@BgImg");
            Desc = table.GetValue("@Desc");
            BlackType = StringHelper.IntParse(table.GetValue("@BlackType"), 0);
        }

        public int NextActivityID { get; private set; }
        public string BgImg { get; private set; }
        public string Desc { get; private set; }
        public int BlackType { get; private set; }
    }
}
