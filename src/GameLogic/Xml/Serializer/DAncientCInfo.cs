/*
 * Holds one row linking a region to an ancient entry, parsing its four integer attributes once in
 * the constructor. isCore and isNewLand stay ints rather than bools, and the class does not derive
 * from DInfoBase.
 */
using Civilization.Lanuch.XML;
namespace Civilization.GameLogic.Xml.Serializer
{
	public class DAncientCInfo
	{
        public DAncientCInfo(XMLNode table)
        {
            RegionID = API.StringHelper.IntParse(table.GetValue("@RegionID"));
            AncientID = API.StringHelper.IntParse(table.GetValue("@AncientID"));
            isCore = API.StringHelper.IntParse(table.GetValue("@isCore"));
            isNewLand = API.StringHelper.IntParse(table.GetValue("@isNewLand"));
        }

        public int RegionID { get; private set; }

        public int AncientID { get; private set; }

        public int isCore { get; private set; }

        public int isNewLand { get; private set; }
    }
}
