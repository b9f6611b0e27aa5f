/*
 * Holds one hero evolution row: the hero, the hero it becomes, the card it consumes and a money
 * cost. The evolution stage is not read from the row but passed in by the caller, so one XML
 * layout serves all three EvoTypeEnum values.
 */
using Civilization.Lanuch.XML;
using Civilization.Lanuch.Utils;
using static Civilization.GameLogic.API;


namespace Civilization.GameLogic.Xml.Serializer
{
    public class DHeroEvoInfo
    {
        public enum EvoTypeEnum
        {
            Evo1,
            Evo2,
            Evo3,
        }

        public DHeroEvoInfo(XMLNode table, EvoTypeEnum evoType)
        {
            this.HeroID = table.GetValue("@HeroID");
            this.NewHeroID = table.GetValue("@NewHeroID");
            this.ConsumeCardID = table.GetValue("@ConsumeCardID");
            this.MoneyType = API.StringHelper.IntParse(table.GetValue("@MoneyType"), 0);
            this.MoneyNum = API.StringHelper.IntParse(table.GetValue("@MoneyNum"), 0);
            // EvoType comes from the constructor argument, so whoever loads each table decides
            // which stage its rows belong to.
            this.EvoType = evoType;

        }

        public string HeroID { get; private set; }
        public string NewHeroID { get; private set; }
        public string ConsumeCardID { get; private set; }
        public int MoneyType { get; private set; }
        public int MoneyNum { get; private set; }

        public EvoTypeEnum EvoType { get; private set; }
    }
}
