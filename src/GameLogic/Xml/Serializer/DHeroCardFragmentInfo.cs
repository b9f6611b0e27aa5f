/*
 * Describes a hero card fragment and the weighted pools behind it. The constructor reads only the
 * fragment's own attributes. The groups arrive later, one per call to OnLogicExportXml, and each
 * GroupInfo builds its ItemInfo array from its Item child nodes. Until that happens, Arrays is
 * null and both lookup methods return null.
 */
using Civilization.Lanuch.XML;
using Civilization.Lanuch.Serializer;
using System.Collections.Generic;
using Civilization.Lanuch.Utils;
using static Civilization.GameLogic.API;

namespace Civilization.GameLogic.Xml.Serializer
{
    /// <summary>
    /// 武将碎片表
    /// </summary>
    public class DHeroCardFragmentInfo : DInfoBase
    {
        /// <summary>
        /// Represents one pool group: its ID, its description and the items listed beneath it.
        /// </summary>
        public class GroupInfo : DInfoBase
        {
            private string mGroupID;
            private string mdesc;
            public GroupInfo(XMLNode table)
            {
                mGroupID = table.GetValue("@GroupID");
                mdesc = table.GetValue("@desc");

                // Arrays is sized to the number of Item nodes and filled in node order. When
                // GetNodeList returns null, Arrays stays null for this group.
                var nodeList = table.GetNodeList("Item");
                if (nodeList != null)
                {
                    int maxRows = nodeList.Count;
                    if (null == Arrays)
                        Arrays = new ItemInfo[maxRows];
                    int iRow = 0;
                    foreach (XMLNode subTable in nodeList)
                        Arrays[iRow++] = new ItemInfo(subTable);
                }

            }

            public ItemInfo[] Arrays { get; private set; }
            public string GroupID { get { return mGroupID; } }
            public string desc { get { return mdesc; } }
        }
        public class ItemInfo : DInfoBase
        {
            private string mID;
            private int mWeight;
            public ItemInfo(XMLNode table)
            {
                mID = table.GetValue("@ID");
                // Weight is kept as the raw integer from the table; nothing here sums or
                // normalises the weights.
                mWeight = API.StringHelper.IntParse(table.GetValue("@Weight"), 0);
            }
            public string ID { get { return mID; } }
            public int Weight { get { return mWeight; } }
        }

        private string mFragmentID;
        private int mCount;
        private string mSkillCardID;
        private GroupInfo[] mArrays;

        public DHeroCardFragmentInfo(XMLNode table)
        {
            mFragmentID = table.GetValue("@FragmentID");
            mCount = API.StringHelper.IntParse(table.GetValue("@Count"), 0);
            mSkillCardID = table.GetValue("@SkillCardID");
        }

        public string FragmentID { get { return mFragmentID; } }
        public int Count { get { return mCount; } }
        public string SkillCardID { get { return mSkillCardID; } }
        public GroupInfo[] Arrays { get { return mArrays; } }

        /// <summary>
        /// Fills one group slot per call. The array is allocated on the first call using iMaxRows,
        /// and later calls ignore iMaxRows. So every call for one fragment must pass an iRow below
        /// that first size, and must use each index only once, or an earlier group is replaced.
        /// </summary>
        public void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
        {
            if (mArrays == null)
            {
                mArrays = new GroupInfo[iMaxRows];
            }
            mArrays[iRow] = new GroupInfo(table);
        }
        public List<ItemInfo> GetAllItemInfos()
        {
            if (this.mArrays == null)
            {
                return null;
            }
            List<ItemInfo> temp = new List<ItemInfo>();
            // Concatenates the items of every group in array order, so an ID present in two groups
            // appears twice. Returns null rather than an empty list when no group has been loaded.
            for (int i = 0; i < this.mArrays.Length; i++)
            {
                temp.AddRange(this.mArrays[i].Arrays);
            }
            return temp;
        }
        /// <summary>
        /// 根据组ID获取随机池
        /// </summary>
        /// <param name="groupID"></param>
        /// <returns></returns>
        public List<ItemInfo> GetAllItemInfosByGroupID(string groupID)
        {
            if (this.mArrays == null)
            {
                return null;
            }
            List<ItemInfo> temp = new List<ItemInfo>();
            for (int i = 0; i < this.mArrays.Length; i++)
            {
                // Returns a new list copied from the first group whose GroupID matches, so changes
                // to it do not touch the stored array. Null slots are passed over, and no match
                // gives null.
                if (this.mArrays[i] != null && this.mArrays[i].GroupID == groupID)
                {
                    return new List<ItemInfo>(this.mArrays[i].Arrays);
                }
            }
            return null;
        }
    }
}
