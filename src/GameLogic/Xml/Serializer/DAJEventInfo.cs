/*
 * Builds one event definition from a single XML row in the constructor. Most attributes become
 * integers through API.Tools.IntParse, the text columns are stored unchanged, and NeedCapital
 * becomes a list of SI_ItemInfo entries. Every property has a private setter, so the values are
 * fixed once construction ends.
 */
using System.Collections.Generic;
using Civilization.Lanuch.XML;
using static Civilization.GameLogic.API;
using Civilization.Lanuch.Serializer;
namespace Civilization.GameLogic.Xml.Serializer
{
    public class DAJEventInfo : DInfoBase
    {
        public DAJEventInfo(XMLNode table)
        {
            ID = API.Tools.IntParse(table.GetValue("@ID"));
            EventType = API.Tools.IntParse(table.GetValue("@EventType"));
            NeedTime = API.Tools.IntParse(table.GetValue("@NeedTime"));
            NeedStamina = API.Tools.IntParse(table.GetValue("@NeedStamina"));
            // NeedCapital uses a comma separator and may hold several SI_ItemInfo entries.
            NeedCapital = ParseListII<SI_ItemInfo>(table.GetValue("@NeedCapital"),',');
            NeedStable = API.Tools.IntParse(table.GetValue("@NeedStable"));
            NeedBoom = API.Tools.IntParse(table.GetValue("@NeedBoom"));
            // The background and text columns are kept as the raw attribute strings.
            ChinaBG = table.GetValue("@ChinaBG");
            ErupoeBG = table.GetValue("@ErupoeBG");
            Desc = table.GetValue("@Desc");
            FirstChat = table.GetValue("@FirstChat");
            // CanSend stays an integer flag and is not turned into a bool.
            CanSend = API.Tools.IntParse(table.GetValue("@CanSend"));
        }

        public int ID { get; private set; }
        public int EventType { get; private set; }
        public int NeedTime { get; private set; }
        public string Desc { get; private set; }
        public int NeedStamina { get; private set; }
        public int NeedStable { get; private set; }
        public int NeedBoom { get; private set; }
        public string ChinaBG { get; private set; }
        public string ErupoeBG { get; private set; }
        public string FirstChat { get; private set; }
        public List<SI_ItemInfo> NeedCapital { get; private set;}
        public int CanSend { get; private set; }
    }
}
