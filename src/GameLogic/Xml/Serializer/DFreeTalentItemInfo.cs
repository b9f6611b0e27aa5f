/*
 * One talent row read from its XML attributes: the Des text, the learn level, the talent effect,
 * type and world type, and the SpecSoldierType list. Integer fields use StringHelper.IntParse with
 * 0 as the fallback value.
 */
using System.Collections.Generic;
using static Civilization.GameLogic.API;
using Civilization.Lanuch.XML;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DFreeTalentItemInfo : DInfoBase
    {
        public DFreeTalentItemInfo(XMLNode table)
        {
            Des = table.GetValue("@Des");
            LearnLevel = StringHelper.IntParse(table.GetValue("@LearnLevel"), 0);
            // SpecSoldierType becomes a list of ints through ParseInt32List.
            SpecSoldierType = ParseInt32List(table.GetValue("@SpecSoldierType"));
            // ID is kept as the raw attribute string, unlike the integer IDs of the neighbouring
            // rows, so lookups on it must compare strings.
            ID = table.GetValue("@ID");
            TalentEffect = StringHelper.IntParse(table.GetValue("@TalentEffect"), 0);
            TalentType = StringHelper.IntParse(table.GetValue("@TalentType"), 0);
            WorldType = StringHelper.IntParse(table.GetValue("@WorldType"), 0);
        }

        public string Des { get; private set; }
        public int LearnLevel { get; private set; }
        public List<int> SpecSoldierType { get; private set; }
        public string ID { get; private set; }
        public int TalentEffect { get; private set; }
        public int TalentType { get; private set; }
        public int WorldType { get; private set; }
    }
}
