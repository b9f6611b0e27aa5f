/*
 * Builds a battle reward from text. The constructor takes one comma-separated string per reward
 * category and turns each into an AwardItemGroup, whose SetItem splits it into ItemInfo entries of
 * the form id:count. The groups are named Capital, Resource, CardFavor, Hero, Buffer, Item and
 * Property. All parsing happens once at construction; afterwards the objects only expose what was
 * parsed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    /// <summary>
    /// 战斗奖励配置
    /// </summary>
    [Serializable]
    public class RewardInfo
    {
        [SerializeField]
        private string id;
        [SerializeField]
        private string name;
        [SerializeField]
        private AwardItemGroup capital;
        [SerializeField]
        private AwardItemGroup resource;
        [SerializeField]
        private AwardItemGroup favor;
        [SerializeField]
        private AwardItemGroup hero;
        [SerializeField]
        private AwardItemGroup buffer;
        [SerializeField]
        private AwardItemGroup item;
        [SerializeField]
        private AwardItemGroup property;

        /// <summary>
        /// Every category string must be non-null, because each goes straight into AwardItemGroup,
        /// which splits it. Pass an empty string for a category with no rewards; that yields an
        /// empty group.
        /// </summary>
        public RewardInfo(string ID, string Name,
            string Capital, string Resource, string CardFavor, string Hero,
           string Buffer, string Item, string Property)
        {
            this.id = ID;
            this.name = Name;
            this.capital = new AwardItemGroup("Capital", Capital);
            this.resource = new AwardItemGroup("Resource", Resource);
            this.favor = new AwardItemGroup("CardFavor", CardFavor);
            this.hero = new AwardItemGroup("Hero", Hero);
            this.buffer = new AwardItemGroup("Buffer", Buffer);
            this.item = new AwardItemGroup("Item", Item);
            this.property = new AwardItemGroup("Property", Property);
        }

        public string ID
        {
            get { return id; }
        }

        public string Name
        {
            get { return name; }
        }

        public AwardItemGroup Capital
        {
            get { return capital; }
        }

        public AwardItemGroup Resource
        {
            get { return resource; }
        }

        public AwardItemGroup CardFavor
        {
            get { return favor; }
        }

        public AwardItemGroup Hero
        {
            get { return hero; }
        }

        public AwardItemGroup Buffer
        {
            get { return buffer; }
        }

        public AwardItemGroup Item
        {
            get { return item; }
        }

        public AwardItemGroup Property
        {
            get { return property; }
        }
    }
    [Serializable]
    public class AwardItemGroup
    {
        [SerializeField]
        private string mGroupName;
        /// <summary>
        /// Created with the object, so List is never null; SetItem clears it before filling.
        /// </summary>
        [SerializeField]
        private List<ItemInfo> list = new List<ItemInfo>();

        public AwardItemGroup(string strGroupName, string strItemList)
        {
            mGroupName = strGroupName;
            SetItem(strItemList);
        }

        public string GroupName
        {
            get { return mGroupName; }
        }

        public List<ItemInfo> List
        {
            get { return list; }
        }

        /// <summary>
        /// True when the group parsed at least one non-empty entry, even if that entry's ID or
        /// count came out empty.
        /// </summary>
        public bool HasItem()
        {
            if (list != null && list.Count > 0)
                return true;
            else
                return false;
        }
        private void SetItem(string table)
        {
            list.Clear();
            string[] subTable = null;
            // A null table throws here. An empty one gives a single empty piece, which the loop
            // below skips.
            subTable = table.Split(',');
            if (subTable != null && subTable.Length > 0)
            {
                string strSubItem = string.Empty;
                for (int i = 0; i < subTable.Length; i++)
                {
                    strSubItem = subTable[i];
                    // Blank pieces from leading, trailing or doubled commas are dropped, so
                    // "101:5,,102:3," yields two items.
                    if (string.IsNullOrEmpty(strSubItem) == false)
                        list.Add(new ItemInfo(strSubItem));
                }
            }
        }
    }

    [Serializable]
    public class ItemInfo
    {
        [SerializeField]
        private string mItemID;
        [SerializeField]
        private int mCount;
        /// <summary>
        /// Parses "id:count". The id stays a string, and the count goes through int.TryParse, which
        /// leaves 0 on failure, so "101:abc" gives ID "101" and Count 0. Text with no colon, such
        /// as "101", leaves ID null and Count 0. Parts after the second are ignored, so "101:5:9"
        /// gives Count 5.
        /// </summary>
        public ItemInfo(string strItemInfo)
        {
            if (string.IsNullOrEmpty(strItemInfo))
                return;
            string[] subItems = null;
            subItems = strItemInfo.Split(':');
            if (subItems.Length >= 2)
            {
                mItemID = subItems[0];
                int temp = 0;
                int.TryParse(subItems[1], out temp);
                mCount = temp;
            }
        }

        public string ItemID
        {
            get { return mItemID; }
        }

        public int Count
        {
            get { return mCount; }
        }
    }
}
