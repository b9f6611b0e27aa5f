/*
 * Reads one march skill row from an XML node. The row holds the skill ID, its stamina, a range
 * list, an article number and a description text. Each property is assigned only in the
 * constructor.
 */
using System.Collections.Generic;
using static Civilization.GameLogic.API;
using Civilization.Lanuch.XML;

namespace Civilization.GameLogic.Xml.Serializer
{
    /// <summary>
    /// The march skill per skill: its stamina, its range per skill level and its texts.
    /// </summary>
    public class Dskill_marchInfo : DInfoBase
    {
        public Dskill_marchInfo(XMLNode table)
        {
            Skillid = StringHelper.IntParse(table.GetValue("@Skillid"), 0);
            Stamina = StringHelper.IntParse(table.GetValue("@Stamina"), 0);
            // Range is the only list column, and ParseInt32List reads it from a single attribute.
            Range = ParseInt32List(table.GetValue("@Range"));
            // Article is parsed as an int, while Desc below stays as raw text.
            Article = StringHelper.IntParse(table.GetValue("@Article"), 0);
            Desc = table.GetValue("@Desc");
        }

        public int Skillid { get; private set; }
        public int Stamina { get; private set; }
        public List<int> Range { get; private set; }
        public int Article { get; private set; }
        public string Desc { get; private set; }
    }
}
