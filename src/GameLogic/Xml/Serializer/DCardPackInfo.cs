/*
 * Reads one card pack row, set once in the constructor: the pack ID, a card ID, a config ID
 * string, a selection weight and an illustration limit value.
 */
using Civilization.Lanuch.XML;
using static Civilization.GameLogic.API;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DCardPackInfo
    {
        public DCardPackInfo(XMLNode table)
        {
			ID = API.StringHelper.IntParse(table.GetValue("@ID"), 0);
			CardPackID = API.StringHelper.IntParse(table.GetValue("@CardPackID"), 0);
			ConfigID = table.GetValue("@ConfigID");
			IllustrateLimit = API.StringHelper.IntParse(table.GetValue("@IllustrateLimit"), 0);
			// Weight is the only float field, with 0 as its default. IllustrateLimit is held as an
			// int rather than a bool.
			Weight = API.StringHelper.FloatParse(table.GetValue("@Weight"), 0);
        }


        //卡包ID
        public int ID { get; private set; }

        //卡片ID
        public int CardPackID { get; private set; }

        //武将ID
        public string ConfigID { get; private set; }

        //概率值
        public float Weight { get; private set; }

        //是否必须获取未解锁图鉴
        public int IllustrateLimit { get; private set; }
    }
}
