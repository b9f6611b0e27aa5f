using static Civilization.GameLogic.API;
using Civilization.Lanuch.XML;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class PriorityBornRegionInfo : DInfoBase
    {
        public PriorityBornRegionInfo(XMLNode table)
        {
            RegionID = StringHelper.IntParse(table.GetValue("@RegionID"), 0);
            RegionStatus = table.GetValue("@RegionStatus");
            RegionStatusEnum = table.GetValue("@RegionStatusEnum");
        }

        public int RegionID { get; private set; }
        public string RegionStatus { get; private set; }
        public string RegionStatusEnum { get; private set; }
    }
}
