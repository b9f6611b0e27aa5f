using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    /// <summary>
    /// One side of a shop offer, read from "type:configID:count": what is paid or received, and
    /// how many. The name, icon, colour and hero flag are filled in once the item is looked up.
    /// </summary>
    [System.Serializable]
    public class MarketItem
    {
        /// <summary>
        /// What table ConfigID belongs to.
        /// </summary>
        public enum MarketItemOwner
        {
            /// <summary>
            /// 资源, ConfigID such as "ResCrop"
            /// </summary>
            Res = 0,
            Item = 1,
            Hero = 2,
        }

        [SerializeField]
        private int mType;
        [SerializeField]
        private string mConfigID;
        [SerializeField]
        private int mCount;

        /// <summary>
        /// Unity needs this constructor to deserialize the row.
        /// </summary>
        public MarketItem() { }

        public MarketItem(string strItem)
        {
            if (string.IsNullOrEmpty(strItem))
            {
                return;
            }
            string[] parts = strItem.Split(':');
            if (parts.Length >= 3)
            {
                int.TryParse(parts[0], out mType);
                mConfigID = parts[1];
                int.TryParse(parts[2], out mCount);
            }
        }

        public int Type { get { return mType; } }
        public string ConfigID { get { return mConfigID; } }
        public int Count { get { return mCount; } }

        public string ItemName { get; private set; }
        public string ItemPath { get; private set; }
        public int Color { get; private set; }
        public bool IsHero { get; private set; }

        public void ItemInfo(string name, string path, int color, bool hero)
        {
            ItemName = name;
            ItemPath = path;
            Color = color;
            IsHero = hero;
        }
    }
}
