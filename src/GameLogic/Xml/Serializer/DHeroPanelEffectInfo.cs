/*
 * Stores one hero panel effect row as two strings, the ID and the effect name. Both are read
 * unchanged from the XML attributes, with no parsing or validation.
 */
using static Civilization.GameLogic.API;
using Civilization.Lanuch.Serializer;
using Civilization.Lanuch.XML;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DHeroPanelEffectInfo : DInfoBase
    {
        private string mID;
        private string mEffectName;
        public DHeroPanelEffectInfo(XMLNode table)
        {
            this.mID = table.GetValue("@ID");
            this.mEffectName = table.GetValue("@EffectName");
        }
        public string ID
        {
            get
            {
                return this.mID;
            }
        }
        public string EffectName
        {
            get
            {
                return this.mEffectName;
            }
        }
    }
}
