/*
 * Reads one item-description record from an XML node: ID and description text, plus usage and
 * obtain types as integers with 0 as the parse fallback.
 */
using System.Xml;
using static Civilization.GameLogic.API;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DItemPropInfo
    {
        // ID
        public string ID { get; private set; }
        // 道具说明
        public string Desc { get; private set; }
		public int UsingType { get; private set; }
        // 道具使用（时）说明
        public int UseOne { get { return UsingType; } }
        // 道具获取说明(获取途径)
        public int ObtainType { get; private set; }

        public DItemPropInfo(Lanuch.XML.XMLNode table)
        {
            this.ID = table.GetValue("@ID");
            this.Desc = table.GetValue("@Desc");
			this.UsingType = API.StringHelper.IntParse(table.GetValue("@UsingType"), 0);
            this.ObtainType = API.StringHelper.IntParse(table.GetValue("@ObtainType"), 0);
        }

    }
}
