/*
 * Reads one trade house row from an XML node. The row holds its map position, background and NPC
 * texts, drop and item references, name and nickname keys, city type, count, base price and a list
 * of task item prices. All values are fixed once the constructor ends, and numeric columns go
 * through StringHelper.IntParse.
 */
using System.Collections.Generic;
using static Civilization.GameLogic.API;
using Civilization.Lanuch.XML;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DTradeHouseBaseDataInfo : DInfoBase
    {
        public DTradeHouseBaseDataInfo(XMLNode table)
        {
            TradeID = StringHelper.IntParse(table.GetValue("@TradeID"), 0);
            // PosX and PosZ are whole numbers, and no Y coordinate is read.
            PosX = StringHelper.IntParse(table.GetValue("@PosX"), 0);
            PosZ = StringHelper.IntParse(table.GetValue("@PosZ"), 0);
            BG = table.GetValue("@BG");
            NPC = table.GetValue("@NPC");
            DropID = StringHelper.IntParse(table.GetValue("@DropID"), 0);
            // ItemID and NickNameID stay as text, while TradeID and DropID are parsed as ints.
            ItemID = table.GetValue("@ItemID");
            TradeName = table.GetValue("@TradeName");
            NickNameID = table.GetValue("@NickNameID");
            CityType = StringHelper.IntParse(table.GetValue("@CityType"), 0);
            Count = StringHelper.IntParse(table.GetValue("@Count"), 0);
            BasePrice = StringHelper.IntParse(table.GetValue("@BasePrice"), 0);
            // BuyTaskItemPrice is the only list column. ParseInt32List reads it from one attribute
            // into a List<int>.
            BuyTaskItemPrice = ParseInt32List(table.GetValue("@BuyTaskItemPrice"));
        }

        public int TradeID { get; private set; }
        public int PosX { get; private set; }
        public int PosZ { get; private set; }
        public string BG { get; private set; }
        public string NPC { get; private set; }
        public int DropID { get; private set; }
        public string ItemID { get; private set; }
        public string TradeName { get; private set; }
        public string NickNameID { get; private set; }
        public int CityType { get; private set; }
        public int Count { get; private set; }
        public int BasePrice { get; private set; }
        public List<int> BuyTaskItemPrice { get; private set; }
    }
}
