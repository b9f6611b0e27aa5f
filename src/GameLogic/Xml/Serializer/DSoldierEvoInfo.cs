/*
 * Reads one soldier evolution row from an XML node: the items and money the step consumes, and the
 * soldier level type it starts from and leads to. Every property has a private setter and is
 * assigned only in the constructor, so a built instance never changes.
 */
using Civilization.Lanuch.Serializer;
using System.Collections.Generic;
using static Civilization.GameLogic.API;
using Civilization.Lanuch.XML;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DSoldierEvoInfo : DInfoBase
    {
        public DSoldierEvoInfo(XMLNode table)
        {
            // The ConsumeItem attribute holds several entries separated by commas, and each entry
            // becomes one SI_ItemInfo in the list.
            ConsumeItem = ParseListII<SI_ItemInfo>(table.GetValue("@ConsumeItem"), ',');
            ConsumeMoney = GetItemInfo<II_ItemInfo>(table.GetValue("@ConsumeMoney"));
            SoldierLvType = StringHelper.IntParse(table.GetValue("@SoldierLvType"), 0);
            TargetSoldierLvType = StringHelper.IntParse(table.GetValue("@TargetSoldierLvType"), 0);
        }

        public List<SI_ItemInfo> ConsumeItem { get; private set; }
        public II_ItemInfo ConsumeMoney { get; private set; }
        public int SoldierLvType { get; private set; }
        public int TargetSoldierLvType { get; private set; }
    }
}
