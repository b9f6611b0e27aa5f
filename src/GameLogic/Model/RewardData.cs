/*
 * Holds reward data for the client. RewardData is a read-only record of a reward's ID, name and
 * raw section strings, set once in its constructor. AwardItemData is one displayable award entry
 * built by AwardItemCellDataModel. It fixes its icon path at construction through ConvertResPath
 * and leaves ItemCount, WeightPercent and its condition tag writable, so merging and drop code can
 * adjust them later.
 */
using System;
using Civilization.GameLogic.Xml.Serializer;
using UnityEngine;

namespace Civilization.GameLogic.Model
{
    public class RewardData
    {
        private string mID;
        private string mName;
        private string mCapital;
        private string mResource;
        private string mCardFavor;
        private string mHero;
        private string mBuffer;
        private string mItem;

        public string ID { get { return mID; } }
        public string Name { get { return mName; } }
        public string Capital { get { return mCapital; } }
        public string Resource { get { return mResource; } }
        public string CardFavor { get { return mCardFavor; } }
        public string Hero { get { return mHero; } }
        public string Buffer { get { return mBuffer; } }
        public string Item { get { return mItem; } }

        public RewardData(string ID, string Name, string Capital, string Resource, string CardFavor, string Hero, string Buffer, string Item)
        {
            mID = ID;
            mName = Name;
            mCapital = Capital;
            mResource = Resource;
            mCardFavor = CardFavor;
            mHero = Hero;
            mBuffer = Buffer;
            mItem = Item;
        }
    }

    // awarditem数据
    public class AwardItemData
    {
        /// <summary>
        /// Tags the reward section an entry came from. Entries built outside a reward config
        /// section keep the default None.
        /// </summary>
        public enum ConditionType
        {
            None,
            Capital,
            Resource,
            CardFavor,
            Item,
            Hero,
            Buffer,
        }

        public AwardItemData(string itemID, string itemNameStr, int color, ItemType type, string resPath, string desc, int count)
        {
            ItemID = itemID;
            ItemNameStr = itemNameStr;
            itemType = type;
            ItemDesc = desc;
            ItemCount = count;
            Color = color;
            // Must run after ItemNameStr is assigned, because ConvertResPath reads it.
            ItemResPath = ConvertResPath(resPath);
        }

        public string ItemResPath { get; private set; }

        public string ItemDesc { get; private set; }

        /// <summary>
        /// Writable so the merge step can add the counts of duplicate entries into one.
        /// </summary>
        public int ItemCount { get; set; }

        public string ItemID { get; private set; }

        public string ItemNameStr { get; private set; }

        public ItemType itemType { get; private set; }

        public string StrID { get; private set; }

        public float WeightPercent { get; set; }

        public ConditionType mConditionType;

        public int Color { get; private set; }

        public bool BeLast = false;

        /// <summary>
        /// Returns empty when either the path or the name is empty. For names containing "UI_Item",
        /// "Textures/Item" is swapped for "Textures/WorldResNpc", so "Textures/Item/a" becomes
        /// "Textures/WorldResNpc/a". Other paths pass through unchanged.
        /// </summary>
        private string ConvertResPath(string resPath)
        {
            if (String.IsNullOrEmpty(resPath) || String.IsNullOrEmpty(ItemNameStr))
            {
                return String.Empty;
            }

            if (ItemNameStr.Contains("UI_Item"))
            {
                return resPath.Replace("Textures/Item", "Textures/WorldResNpc");
            }

            return resPath;
        }
    }
}
