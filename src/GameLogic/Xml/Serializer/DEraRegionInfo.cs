/*
 * Holds one row of the EraRegion table: an era with its region, center coordinates, level, name
 * and icon. Era and the center coordinates are parsed with 0 as fallback, and Level keeps the
 * column's text.
 */
using static Civilization.GameLogic.API;
using Civilization.Lanuch.XML;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DEraRegionInfo : DInfoBase
    {
        public DEraRegionInfo(XMLNode table)
        {
            Era = StringHelper.IntParse(table.GetValue("@Era"), 0);
            Region = table.GetValue("@Region");
            CenterX = StringHelper.IntParse(table.GetValue("@CenterX"), 0);
            CenterY = StringHelper.IntParse(table.GetValue("@CenterY"), 0);
            Level = table.GetValue("@Level");
            Name = table.GetValue("@Name");
            Icon = table.GetValue("@Icon");
        }

        public int Era { get; private set; }
        public string Region { get; private set; }
        public int CenterX { get; private set; }
        public int CenterY { get; private set; }
        public string Level { get; private set; }
        public string Name { get; private set; }
        public string Icon { get; private set; }
    }
}
