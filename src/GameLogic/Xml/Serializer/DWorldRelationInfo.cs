using System.Collections.Generic;
using Civilization.Lanuch.XML;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DWorldRelationInfo : DInfoBase
    {
        public DWorldRelationInfo(XMLNode table)
        {
            Name = table.GetValue("@Name");
            Relation = ParseInt32List(table.GetValue("@Relation"));
        }

        public string Name { get; private set; }
        public List<int> Relation { get; private set; }
    }
}
