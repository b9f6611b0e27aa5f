/*
 * One row of the formation upgrade table, read from the XML attributes of the same names. It gives
 * what an upgrade from BaseFormation to UpFormation costs in items and silver, the hero level it
 * needs, and the ResetSilver value. Integer attributes go through StringHelper.IntParse with 0 as
 * the fallback value.
 */
using Civilization.Lanuch.Serializer;
using System.Collections.Generic;
using static Civilization.GameLogic.API;
using Civilization.Lanuch.XML;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DFormationUpInfo : DInfoBase
    {
        public DFormationUpInfo(XMLNode table)
        {
            // ConsumeItem is split on commas into SI_ItemInfo entries by ParseListII.
            ConsumeItem = ParseListII<SI_ItemInfo>(table.GetValue("@ConsumeItem"), ',');
            ConsumeSilver = StringHelper.IntParse(table.GetValue("@ConsumeSilver"), 0);
            HeroLevel = StringHelper.IntParse(table.GetValue("@HeroLevel"), 0);
            BaseFormation = StringHelper.IntParse(table.GetValue("@BaseFormation"), 0);
            UpFormation = StringHelper.IntParse(table.GetValue("@UpFormation"), 0);
            ID = StringHelper.IntParse(table.GetValue("@ID"), 0);
            ResetSilver = StringHelper.IntParse(table.GetValue("@ResetSilver"), 0);
        }

        public List<SI_ItemInfo> ConsumeItem { get; private set; }
        public int ConsumeSilver { get; private set; }
        public int HeroLevel { get; private set; }
        public int BaseFormation { get; private set; }
        public int UpFormation { get; private set; }
        public int ID { get; private set; }
        public int ResetSilver { get; private set; }
    }
}
