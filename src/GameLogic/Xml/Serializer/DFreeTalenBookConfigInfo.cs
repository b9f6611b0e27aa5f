/*
 * One config row with three integer attributes, MaxTalentCount, StartLevel and ID. Each is read
 * through StringHelper.IntParse from the attribute of the same name, with 0 as its fallback value.
 */
using static Civilization.GameLogic.API;
using Civilization.Lanuch.XML;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DFreeTalenBookConfigInfo : DInfoBase
    {
        public DFreeTalenBookConfigInfo(XMLNode table)
        {
            MaxTalentCount = StringHelper.IntParse(table.GetValue("@MaxTalentCount"), 0);
            StartLevel = StringHelper.IntParse(table.GetValue("@StartLevel"), 0);
            ID = StringHelper.IntParse(table.GetValue("@ID"), 0);
        }

        public int MaxTalentCount { get; private set; }
        public int StartLevel { get; private set; }
        public int ID { get; private set; }
    }
}
