/*
 * Reads one row that pairs a level with its prop limit; both columns are parsed as ints and set
 * only in the constructor.
 */
using static Civilization.GameLogic.API;
using Civilization.Lanuch.XML;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class PropLimitByLevelInfo : DInfoBase
    {
        public PropLimitByLevelInfo(XMLNode table)
        {
            PropLimit = StringHelper.IntParse(table.GetValue("@PropLimit"), 0);
            Level = StringHelper.IntParse(table.GetValue("@Level"), 0);
        }

        public int PropLimit { get; private set; }
        public int Level { get; private set; }
    }
}
