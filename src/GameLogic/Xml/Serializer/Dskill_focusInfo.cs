/*
 * Reads one focus skill row from an XML node: a skill level and the bonus for that level, both
 * fixed after construction.
 */
using static Civilization.GameLogic.API;
using Civilization.Lanuch.XML;

namespace Civilization.GameLogic.Xml.Serializer
{
    /// <summary>
    /// The focus skill bonus per skill level.
    /// </summary>
    public class Dskill_focusInfo : DInfoBase
    {
        public Dskill_focusInfo(XMLNode table)
        {
            Level = StringHelper.IntParse(table.GetValue("@Level"), 0);
            // Add is read as a float, so the bonus can be fractional.
            Add = StringHelper.FloatParse(table.GetValue("@Add"), 0);
        }

        public int Level { get; private set; }
        public float Add { get; private set; }
    }
}
