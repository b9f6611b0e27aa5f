/*
 * Turns one item filter row into a filter ID, a name and a list of item type numbers. That list is
 * parsed with the inherited ParseInt32List.
 */
using System.Collections.Generic;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DItemFilterRelationInfo : DInfoBase
    {
        private int mFilterID;
        private string mName;
        /// <summary>
        /// 对应的ItemType列表，当为空的时候，为显示所有
        /// </summary>
        private List<int> mItemTypeRelation;

        public DItemFilterRelationInfo(Lanuch.XML.XMLNode table)
        {
            this.mFilterID = API.StringHelper.IntParse(table.GetValue("@FilterID"), 0);
            this.mName = table.GetValue("@Name");
            // ParseInt32List drops blank segments and always returns a list, so an empty cell
            // gives an empty list, not null.
            this.mItemTypeRelation = ParseInt32List(table.GetValue("@ItemTypeRelation"), ',');
        }
        public int FilterID
        {
            get
            {
                return this.mFilterID;
            }
        }
        public string Name
        {
            get
            {
                return this.mName;
            }
        }
        public List<int> ItemTypeRelation
        {
            get
            {
                return this.mItemTypeRelation;
            }
        }
    }
}
