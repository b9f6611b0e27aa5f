/*
 * Holds one row of the equipment crafting table: the item it makes, the materials it needs by name
 * and count, the copper and silver cost, and the era. Each numeric column is parsed with 0 as the
 * fallback passed to IntParse.
 */
using Civilization.Lanuch.Serializer;
using System.Collections.Generic;
using static Civilization.GameLogic.API;
using Civilization.Lanuch.XML;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DEquItemCompriseInfo : DInfoBase
    {
        public DEquItemCompriseInfo(XMLNode table)
        {
            // This is the value that DEquItemCompriseSer.GetComWay matches against.
            GetItem = table.GetValue("@GetItem");
            // The materials column is "itemID:count,itemID:count".
            MatDic = new Dictionary<string, int>();
            List<SI_ItemInfo> mats = ParseListII<SI_ItemInfo>(table.GetValue("@MatDic"), ',');
            for (int i = 0; i < mats.Count; i++)
            {
                // Materials are keyed by item name, so a material listed twice keeps the count of
                // its last entry.
                MatDic[mats[i].ItemName] = mats[i].ItemVaule;
            }
            Copper = StringHelper.IntParse(table.GetValue("@Copper"), 0);
            Silver = StringHelper.IntParse(table.GetValue("@Silver"), 0);
            Era = StringHelper.IntParse(table.GetValue("@Era"), 0);
            ID = StringHelper.IntParse(table.GetValue("@ID"), 0);
        }

        public string GetItem { get; private set; }
        public Dictionary<string, int> MatDic { get; private set; }
        public int Copper { get; private set; }
        public int Silver { get; private set; }
        public int Era { get; private set; }
        public int ID { get; private set; }
    }
}
