using static Civilization.GameLogic.API;
using Civilization.Lanuch.XML;

namespace Civilization.GameLogic.Xml.Serializer
{
    /// <summary>
    /// A region where new players are born first, with its state.
    /// </summary>
    public class PriorityBornRegionInfo : DInfoBase
    {
        public enum RegionStatusEnum
        {
            RegionStatus_NORMAL = 0,
            /// <summary>
            /// 荒芜
            /// </summary>
            RegionStatus_DESOLATE = 1,
        }

        public PriorityBornRegionInfo(XMLNode table)
        {
            RegionID = StringHelper.IntParse(table.GetValue("@RegionID"), 0);
            RegionStatus = (RegionStatusEnum)StringHelper.IntParse(table.GetValue("@RegionStatus"), 0);
        }

        public int RegionID { get; private set; }
        public RegionStatusEnum RegionStatus { get; private set; }
    }
}
