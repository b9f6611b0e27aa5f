/*
 * One row that links an ID to a RewardID and a RoundLimit. All three are parsed as integers
 * through StringHelper.IntParse with 0 as the fallback value.
 */
using static Civilization.GameLogic.API;
using Civilization.Lanuch.XML;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DGeneralRewardInfo : DInfoBase
    {
        public DGeneralRewardInfo(XMLNode table)
        {
            RewardID = StringHelper.IntParse(table.GetValue("@RewardID"), 0);
            ID = StringHelper.IntParse(table.GetValue("@ID"), 0);
            RoundLimit = StringHelper.IntParse(table.GetValue("@RoundLimit"), 0);
        }

        public int RewardID { get; private set; }
        public int ID { get; private set; }
        public int RoundLimit { get; private set; }
    }
}
