/*
 * Reads a catapult row's ID and damage from XML. Both take 0 as their IntParse default and cannot
 * be changed afterwards.
 */
using Civilization.Lanuch.XML;
using static Civilization.GameLogic.API;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DCatapultInfo
    {
        public DCatapultInfo(XMLNode table)
        {
			ID = API.StringHelper.IntParse(table.GetValue("@ID"), 0);
			Harm = API.StringHelper.IntParse(table.GetValue("@Harm"), 0);
        }

        public int ID { get; private set; }

        //大炮伤害
        public int Harm { get; private set; }
    }
}
