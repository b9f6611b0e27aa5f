/*
 * Holds one war fort effect row from XML. EffectTime and CDTime are kept as raw strings, while the
 * numeric fields go through API.Tools.IntParse, which gets no explicit fallback value.
 */
using static Civilization.GameLogic.API;
using Civilization.Lanuch.XML;
namespace Civilization.GameLogic.Xml.Serializer
{
    public class WarFortEffectInfo
    {


        public WarFortEffectInfo(XMLNode table)
        {
            EffectID=API.Tools.IntParse(table.GetValue("@EffectID"));
            Name=table.GetValue("@Name");
            Desc=table.GetValue("@Desc");
            LimitLevel=API.Tools.IntParse(table.GetValue("@LimitLevel"));
            // Kept as text, so any parsing of these times happens wherever the values are used.
            EffectTime =table.GetValue("@EffectTime");
            CDTime=table.GetValue("@CDTime");
            Consume=API.Tools.IntParse(table.GetValue("@Consume"));
            Params=API.Tools.IntParse(table.GetValue("@Params"));

        }

        public int EffectID { get; private set; }
        public string Name { get; private set; }
        public string Desc { get; private set; }
        public int LimitLevel { get; private set; }
        public string EffectTime { get; private set; }
        public string CDTime { get; private set; }
        public int Consume { get; private set; }
        public int Params{ get; private set; }
    }
}
