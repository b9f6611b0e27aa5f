/*
 * Reads one world relation row: a name and a list of relation entries. Both are set once in the
 * constructor.
 */
using Civilization.Lanuch.Serializer;
using System.Collections.Generic;
using Civilization.Lanuch.XML;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DWorldRelationInfo : DInfoBase
    {
        public DWorldRelationInfo(XMLNode table)
        {
            Name = table.GetValue("@Name");
            // The Relation attribute is split on commas, and each entry becomes one IS_ItemInfo.
            Relation = ParseListII<IS_ItemInfo>(table.GetValue("@Relation"), ',');
        }

        public string Name { get; private set; }
        public List<IS_ItemInfo> Relation { get; private set; }
    }
}
