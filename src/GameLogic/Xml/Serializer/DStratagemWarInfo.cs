/*
 * Copies one stratagem war row of an XML table into properties that only the constructor sets.
 * Text columns are kept as they are read, and numeric columns go through StringHelper.IntParse.
 */
using static Civilization.GameLogic.API;
using Civilization.Lanuch.XML;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DStratagemWarInfo : DInfoBase
    {
        public DStratagemWarInfo(XMLNode table)
        {
            Name = table.GetValue("@Name");
            Desc = table.GetValue("@Desc");
            RandType = StringHelper.IntParse(table.GetValue("@RandType"), 0);
            // Hours stays as the raw attribute text and is not parsed into a number.
            Hours = table.GetValue("@Hours");
            ID = StringHelper.IntParse(table.GetValue("@ID"), 0);
            // IsAttack is stored as an int, not as a bool.
            IsAttack = StringHelper.IntParse(table.GetValue("@IsAttack"), 0);
        }

        public string Name { get; private set; }
        public string Desc { get; private set; }
        public int RandType { get; private set; }
        public string Hours { get; private set; }
        public int ID { get; private set; }
        public int IsAttack { get; private set; }
    }
}
