using System.Collections.Generic;
using static Civilization.GameLogic.API;
using Civilization.Lanuch.XML;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DFormationInfo : DInfoBase
    {
        public DFormationInfo(XMLNode table)
        {
            Name = table.GetValue("@Name");
            mCurIndex = StringHelper.IntParse(table.GetValue("@mCurIndex"), 0);
            TextureName = table.GetValue("@TextureName");
            Effect = table.GetValue("@Effect");
            Require = table.GetValue("@Require");
            Desc = table.GetValue("@Desc");
            Speed = table.GetValue("@Speed");
            ID = StringHelper.IntParse(table.GetValue("@ID"), 0);
            Arrays = ParseInt32List(table.GetValue("@Arrays"));
            CanSwitchFormation = StringHelper.IntParse(table.GetValue("@CanSwitchFormation"), 0);
        }

        public string Name { get; private set; }
        public int mCurIndex { get; private set; }
        public string TextureName { get; private set; }
        public string Effect { get; private set; }
        public string Require { get; private set; }
        public string Desc { get; private set; }
        public string Speed { get; private set; }
        public int ID { get; private set; }
        public List<int> Arrays { get; private set; }
        public int CanSwitchFormation { get; private set; }
    }
}
